// Stands in for Final IK's RootMotion.FinalIK.FullBodyBipedEffector: the effectors the game names, with
// the library's numbers.
namespace RootMotion.FinalIK
{
    public enum FullBodyBipedEffector
    {
        LeftThigh = 3,
        RightThigh = 4,
        RightHand = 6,
    }
}
