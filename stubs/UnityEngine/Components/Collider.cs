// Stand-in for the engine's UnityEngine.Collider family. The world bounds are the collider's box centred on the
// object's position, scaled by its world scale (rotation ignored; only a box has a size here). No collisions are
// detected; triggers fire only if the host raises them.
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_IsTrigger;

        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                scale = new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z));
                return new Bounds(transform.position, Vector3.Scale(LocalSize, scale));
            }
        }

        internal virtual Vector3 LocalSize { get { return Vector3.zero; } }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Size = Vector3.one;

        internal override Vector3 LocalSize { get { return m_Size; } }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] float m_Radius = 0.5f;

        public float radius { get { return m_Radius; } set { m_Radius = value; } }
    }

    public class CapsuleCollider : Collider
    {
    }
}
