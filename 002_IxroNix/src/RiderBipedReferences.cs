/// <summary>
/// Extends the biped references with the bone names of the rider rig and a serialized group of
/// three transforms: upper spine, lower spine and left hand. The group is exposed read-only through
/// AssignedInertiaReferences, and its values come only from serialization.
/// </summary>
[System.Serializable]
public class RiderBipedReferences : RootMotion.BipedReferences {

  /// <summary>
  /// Bone names in the rider rig, one constant per body part.
  /// </summary>
  private static class Paths {
    public const string PELVIS = "Base HumanPelvis";
    public const string LEFT_THIGH = "Base HumanLThigh";
    public const string RIGHT_THIGH = "Base HumanRThigh";
    public const string LEFT_CALF = "Base HumanLCalf1";
    public const string RIGHT_CALF = "Base HumanRCalf1";
    public const string LEFT_FOOT = "Base HumanLFoot";
    public const string RIGHT_FOOT = "Base HumanRFoot";
    public const string LEFT_UPPERARM = "Base HumanLUpperarm1";
    public const string RIGHT_UPPERARM = "Base HumanRUpperarm1";
    public const string LEFT_FOREARM = "Base HumanLForearm1";
    public const string RIGHT_FOREARM = "Base HumanRForearm1";
    public const string LEFT_HAND = "Base HumanLPalm";
    public const string RIGHT_HAND = "Base HumanRPalm";
    public const string HEAD = "Base HumanHead";
    public const string SPINE_LOWER = "Base HumanSpine1";
    public const string SPINE_MIDDLE = "Base HumanSpine3";
    public const string SPINE_UPPER = "Base HumanRibcage";
  }

  /// <summary>
  /// Marked Serializable so Unity saves these three transforms inside the owning object and shows
  /// them in the Inspector.
  /// </summary>
  [System.Serializable]
  public class InertiaReferences {
    public UnityEngine.Transform upperSpine;
    public UnityEngine.Transform lowerSpine;
    public UnityEngine.Transform leftHand;
  }

  [UnityEngine.SerializeField]
  private InertiaReferences inertiaReferences;

  public InertiaReferences AssignedInertiaReferences {
    get {
      return inertiaReferences;
    }
  }
}
