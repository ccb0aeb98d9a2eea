// Stand-ins for the engine's yield instructions: YieldInstruction, WaitForSeconds (game time), WaitForEndOfFrame,
// WaitForFixedUpdate and CustomYieldInstruction (waits while keepWaiting is true). The coroutine scheduler gives them
// their meaning.

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }
}
