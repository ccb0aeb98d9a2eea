// Stand-in for the engine's UnityEngine.Joint family and ConfigurableJointMotion: settings are stored; nothing is
// solved.
namespace UnityEngine
{
    public enum ConfigurableJointMotion
    {
        /// <summary>
        /// The engine's ConfigurableJointMotion also defines Limited (1); this stub leaves it out,
        /// so only locked and free motion can be named.
        /// </summary>
        Locked = 0,
        Free = 2
    }

    public class Joint : Component
    {
        [SerializeField] Rigidbody m_ConnectedBody;
        [SerializeField] Vector3 m_ConnectedAnchor;

        public Rigidbody connectedBody { get { return m_ConnectedBody; } set { m_ConnectedBody = value; } }
        public Vector3 connectedAnchor { get { return m_ConnectedAnchor; } set { m_ConnectedAnchor = value; } }
    }

    public class CharacterJoint : Joint
    {
    }

    public class ConfigurableJoint : Joint
    {
        [SerializeField] ConfigurableJointMotion m_XMotion = ConfigurableJointMotion.Free;
        [SerializeField] ConfigurableJointMotion m_YMotion = ConfigurableJointMotion.Free;
        [SerializeField] ConfigurableJointMotion m_ZMotion = ConfigurableJointMotion.Free;

        public ConfigurableJointMotion xMotion { get { return m_XMotion; } set { m_XMotion = value; } }
        public ConfigurableJointMotion yMotion { get { return m_YMotion; } set { m_YMotion = value; } }
        public ConfigurableJointMotion zMotion { get { return m_ZMotion; } set { m_ZMotion = value; } }
    }
}
