// Stand-in for the engine's UnityEngine.AudioListener (found and added as a component; hears nothing).
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
    }
}
