// Stands in for Final IK's RootMotion.FinalIK.IKSolverFullBodyBiped: holds the effectors and the IK
// weight as stored values; it solves nothing, so the pose is left as the animation sets it.
using System;
using System.Collections.Generic;

namespace RootMotion.FinalIK
{
    [Serializable]
    public class IKSolverFullBodyBiped
    {
        public float IKPositionWeight = 1f;

        readonly Dictionary<FullBodyBipedEffector, IKEffector> effectors = new Dictionary<FullBodyBipedEffector, IKEffector>();

        public IKEffector rightHandEffector { get { return GetEffector(FullBodyBipedEffector.RightHand); } }

        public IKEffector GetEffector(FullBodyBipedEffector effector)
        {
            IKEffector found;
            if (!effectors.TryGetValue(effector, out found))
            {
                found = new IKEffector();
                effectors[effector] = found;
            }
            return found;
        }

        /// <summary>Gives the effectors their bones from the references, as the library does.</summary>
        internal void SetToReferences(BipedReferences references)
        {
            GetEffector(FullBodyBipedEffector.LeftThigh).bone = references.leftThigh;
            GetEffector(FullBodyBipedEffector.RightThigh).bone = references.rightThigh;
        }
    }
}
