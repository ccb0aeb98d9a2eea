// Stands in for Final IK's RootMotion.FinalIK.FullBodyBipedIK component: holds its solver and takes the
// bone references; no IK is solved.
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class FullBodyBipedIK : MonoBehaviour
    {
        public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();

        public void SetReferences(BipedReferences references, Transform rootNode)
        {
            solver.SetToReferences(references);
        }
    }
}
