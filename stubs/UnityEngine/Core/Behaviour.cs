// Stand-in for the engine's UnityEngine.Behaviour: a component that can be enabled and disabled. For a
// MonoBehaviour, enabling and disabling runs OnEnable/OnDisable; a disabled script gets no Update.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && !m_Destroyed && m_GameObject != null) mb.RefreshState();
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; }
        }
    }
}
