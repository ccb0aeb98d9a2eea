// Stand-in for the engine's UnityEngine.AnimatorStateInfo: no state machine runs, so the state hash is 0.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int fullPathHash { get { return 0; } }
    }
}
