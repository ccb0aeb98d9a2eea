// Stands in for Final IK's RootMotion.FinalIK.OffsetModifier, the base of components that add offsets
// to full-body IK effectors before the solver runs. The solver is not rebuilt, so nothing calls
// OnModifyOffset and limits are not applied; weight, ik and deltaTime are stored and read as the
// subclasses expect.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
    public abstract class OffsetModifier : MonoBehaviour
    {
        /// <summary>Limits of an effector's offset, set in the inspector; not applied here.</summary>
        [Serializable]
        public class OffsetLimits
        {
        }

        public float weight = 1f;
        public FullBodyBipedIK ik;

        protected float deltaTime { get { return Time.deltaTime; } }

        protected abstract void OnModifyOffset();

        protected void ApplyLimits(OffsetLimits[] limits)
        {
        }
    }
}
