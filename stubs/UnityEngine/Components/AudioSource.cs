// Stand-in for the engine's UnityEngine.AudioSource: no sound is made. Play with a clip makes the source playing: a
// looping one until Stop; a one-shot one until the end of that frame, since a placeholder clip holds no sound and
// so has no length. Settings are stored.
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool m_Playing;
        int m_PlayFrame;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool isPlaying
        {
            get { return m_Playing && (loop || EngineHost.FrameCount == m_PlayFrame); }
        }

        /// <summary>Without a clip there is nothing to play, as in the engine.</summary>
        public void Play()
        {
            m_Playing = clip != null;
            m_PlayFrame = EngineHost.FrameCount;
        }

        public void Stop()
        {
            m_Playing = false;
        }
    }
}
