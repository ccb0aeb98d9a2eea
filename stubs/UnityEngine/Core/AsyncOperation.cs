// Stand-ins for the engine's UnityEngine.AsyncOperation and ResourceRequest: operations that become done on a later
// frame; a coroutine that yields one waits until then.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        bool m_Done;

        internal AsyncOperation() { }

        public bool isDone { get { return m_Done; } }

        internal void Complete() { m_Done = true; }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;

        internal ResourceRequest() { }

        public Object asset { get { return m_Asset; } }
    }
}
