// Stand-ins for the engine's UnityEngine.Audio.AudioMixerGroup and AudioMixerSnapshot: opaque mixer assets; moving
// to a snapshot changes nothing, as no sound is made.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup() { }
    }

    public class AudioMixerSnapshot : Object
    {
        internal AudioMixerSnapshot() { }

        public void TransitionTo(float timeToReach) { }
    }
}
