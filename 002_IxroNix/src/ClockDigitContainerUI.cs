using UnityEngine;
using IxroNix;

/// <summary>
/// One vertically scrolled digit strip. A value v puts it at heightDigit * v + heightOffset.
/// </summary>
public class ClockDigitContainerUI : MonoBehaviour
{
  public enum EasingType
  {
    Function,
    Curve
  }

  [SerializeField] RectTransform digit;

  [SerializeField] private EasingType easingType;

  [SerializeField] private float heightPerDigit = 135f;   // 270 / 2 -> every second number (from a range of 0 to 9) has to be shown
  [SerializeField] private float heightOffset = -10f;

  /// <summary>
  /// For Easing.Mode
  /// </summary>
  [SerializeField] private IxroNix.Easing.Mode easingMode = IxroNix.Easing.Mode.OutBounce;

  /// <summary>
  /// For easing mode 'curve'
  /// </summary>
  [SerializeField] private AnimationCurve easingCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

  [SerializeField] private bool useEasing = true;

  private float heightDigit;
  private float CHARACTER_ASPECT = 0.52205884f; // minus height of one character in digit atlas per width

  public bool UseEasing
  {
    get { return useEasing; }
    set { useEasing = value; }
  }

  void Update()
  {
    // Recomputed every frame from the current width. It stays 0 before the first Update, which
    // puts any digit at heightOffset.
    heightDigit = digit.rect.width / CHARACTER_ASPECT;
  }

  public void SetAsDot()
  {
    digit.gameObject.SetActive(false);
  }

  public void SetValue(float val)
  {
    // Wraps into [0,10), for example 12.3 becomes 2.3.
    val = Mathf.Repeat(val, 10f); // limit the value betweeen 0 and 9

    if (useEasing)
    {
      switch (easingType)
      {
        case EasingType.Function:
          // Easing bends only the fractional roll. The whole digit stays fixed.
          val = Mathf.Floor(val) + EasingUtility.Interpolate(0f, 1f, Mathf.Repeat(val, 1f), easingMode);
          break;
        case EasingType.Curve:
          val = Mathf.Floor(val) + easingCurve.Evaluate(Mathf.Repeat(val, 1f));
          break;
        default:
          // no easing :(
          break;
      }
    }

    // set value of digit
    Vector3 pos = digit.localPosition;
    pos.y = heightDigit * val + heightOffset;
    digit.localPosition = pos;
    digit.anchoredPosition = pos;
  }

  /// <summary>
  /// Makes it a little bit easier here to call it in the future (saves some lines of code elsewhere)
  /// </summary>
  public void SetValue(int intPart, int firstFrac, int secondFrac = 0, int thirdFrac = 0)
  {
    // For example, 2, 7, 5, 0 gives 2.75.
    float val = intPart + firstFrac * 0.1f + secondFrac * 0.01f + thirdFrac * 0.001f;
    SetValue(val);
  }
}
