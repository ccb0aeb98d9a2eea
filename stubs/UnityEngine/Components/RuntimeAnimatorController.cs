// Stand-in for the engine's UnityEngine.RuntimeAnimatorController and AnimatorOverrideController (opaque assets).
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
    }
}
