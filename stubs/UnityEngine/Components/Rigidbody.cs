// Stand-in for the engine's UnityEngine.Rigidbody and ForceMode: values are stored; there is no physics step, so
// nothing moves the body. A velocity change is added to the stored velocity, as the engine does at once.
namespace UnityEngine
{
    public enum ForceMode
    {
        VelocityChange = 2
    }

    public class Rigidbody : Component
    {
        [SerializeField] bool m_IsKinematic;
        [SerializeField] bool m_UseGravity = true;
        Vector3 m_Velocity;
        Vector3 m_AngularVelocity;

        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }

        /// <summary>VelocityChange (the one mode the game uses) changes the velocity at once. A kinematic body
        /// ignores forces.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (m_IsKinematic) return;
            if (mode == ForceMode.VelocityChange) m_Velocity += force;
        }
    }
}
