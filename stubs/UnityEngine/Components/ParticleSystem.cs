// Stand-in for the engine's UnityEngine.ParticleSystem: no particles are simulated. A system plays from the start
// (as with the engine's default play-on-awake and looping) until Stop; IsAlive tells whether it still plays.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m_System;

            internal ShapeModule(ParticleSystem system)
            {
                m_System = system;
            }

            public float radius
            {
                get { return m_System.m_ShapeRadius; }
            }
        }

        [SerializeField] float m_ShapeRadius = 1f;
        bool m_Stopped;

        public ShapeModule shape
        {
            get { return new ShapeModule(this); }
        }

        public void Stop()
        {
            m_Stopped = true;
        }

        public bool IsAlive()
        {
            return !m_Stopped;
        }

        public void Emit(EmitParams emitParams, int count)
        {
        }
    }
}
