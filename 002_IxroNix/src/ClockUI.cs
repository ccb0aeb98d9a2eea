using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using IxroNix;

/// <summary>
/// sould be only used on objects with Horizontal Layout Group
/// </summary>
public class ClockUI : MonoBehaviour
{
  [SerializeField] private bool useTransitions = true;
  [SerializeField] private ClockDigitContainerUI digitPrefab;
  /// <summary>
  /// Only the lowest maxIntegers integer digits are shown. Missing leading digits show 0.
  /// </summary>
  [SerializeField] private int maxIntegers;
  [SerializeField] private int maxFractions;
  [SerializeField] private float widthPerDigit;
  [SerializeField] private bool easingEnabled = true;
  [SerializeField] private bool useTransitionsOnFractions;

  private float lastValue;
  HorizontalLayoutGroup digitLayouter;
  RectTransform rectTransform; // for refitting Clock to correct size

  private bool hasInited;

  private List<ClockDigitContainerUI> integerParts = new List<ClockDigitContainerUI>();
  private List<ClockDigitContainerUI> fractionalParts = new List<ClockDigitContainerUI>();
  private ClockDigitContainerUI dotPart;

  private bool isConstantScrolling;
  private float constantScrollValue;
  private float constantScrollMax;

  float testCounter;

  public bool UseTransitions
  {
    get { return useTransitions; }
    set { useTransitions = value; }
  }
  public bool UseTransitionsOnFractions
  {
    get{ return useTransitionsOnFractions;}
    set {  useTransitionsOnFractions = value; }
  }
  public bool EasingEnabled
  {
    get { return easingEnabled; }
    set 
    {
      easingEnabled = value;
      TriggerEasingChanges();
    }
  }

  public float LastValue { get { return lastValue; } }

  void Start()
  {
    // Init runs only if SetValue has not already initialised, so digits set earlier are kept.
    if(!hasInited)
      Init();
  }

  void Update()
  {
    if (isConstantScrolling)
    {
      SetValue(constantScrollValue, isFromConstantScrolling: true);
      // The value advances five full ranges per second and wraps at constantScrollMax. The value
      // shown is the one from before this step.
      constantScrollValue = Mathf.Repeat(constantScrollValue + constantScrollMax * 5f * Time.deltaTime, constantScrollMax);
    }
  }
  
  public void SetEnableConstantScrolling(bool enable)
  {
    isConstantScrolling = enable;
  }

  /// <summary>
  /// Call once before using the first time
  /// </summary>
  void Init()
  {
    rectTransform = transform as RectTransform;
    digitLayouter = GetComponent<HorizontalLayoutGroup>();
    if(digitLayouter == null)
    {
      Debug.LogError("Failed to find Horizontal Layout Group for Clock instance");
    }

    // clear and spawn
    RebuildDigits();

    hasInited = true;
  }

  /// <summary>
  /// Changes number display.
  /// 
  /// For example if you use 3 Digits for the integer part (e.g. 270) and
  /// 2 Digits for the fraction (e.g. .33), by calling ClockUI.SetValue(270.33f)
  /// you'll get a number for 270 in the integer part and a number for 33 in the fractional part.
  /// </summary>
  public void SetValue(float val, bool isFromConstantScrolling=false)
  {
    // Negative or NaN values leave the display unchanged.
    if(val < 0f || float.IsNaN(val)) // no need to reset
    {
      return;
    }

    // Initiliaze if not done yet
    if(!hasInited)
    {
      Init();
    }

    // Any external SetValue stops constant scrolling.
    if(!isFromConstantScrolling)
      SetEnableConstantScrolling(false);

    // cache
    lastValue = val;

    // --decompose value
    int fixedLength = 3; // it is at least 3 because of the dot and the max number of 3 in a game (hi-score)
    // At least three fraction digits exist, which the three look-ahead digits need. For example,
    // 270.33 with 2 fractions gives "270.330", dotPosition 4, cleanStr "270330" and
    // dotEquivalentPos 2, the units digit.
    int fractionalLength = Mathf.Max(maxFractions, fixedLength); // we need at least 3 digits for the fraction
    string str = val.ToString("F" + fractionalLength);

    int dotPosition = str.Length - fractionalLength;
    // remove dot
    string cleanStr = str.Substring(0, dotPosition - 1) + str.Substring(dotPosition);
    
    int dotEquivalentPos = dotPosition - 2;
    int intIndex, fracIndex, digit;
    int[] nextDigits = new int[3];

    // Process integers
    for (int intPos = 0; intPos < maxIntegers; intPos++)
    {
      // get clean string index for this digit
      intIndex = maxIntegers - 1 - intPos;
      // This index counts leftward from the units digit in cleanStr. A negative value means a
      // leading zero.
      fracIndex = dotEquivalentPos - intPos;
      digit = 0;
      // if we're not out of bounds, get the real digit
      if(fracIndex >= 0)
      {
        digit = cleanStr[fracIndex] - '0';
      }

      // determine whether we're supposed to use transitions or not
      if(useTransitions)
      {
        for(int i=0; i<nextDigits.Length; i++)
        {
          // The next three digits to the right give the roll position. For the units of 270.33:
          // digit 0 with 3, 3, 0 makes 0.33.
          fracIndex = dotEquivalentPos - intPos + (i + 1);
          if(fracIndex >= 0 && fracIndex < cleanStr.Length)
          {
            nextDigits[i] = cleanStr[fracIndex] - '0';
          }
          else
          {
            nextDigits[i] = 0;
          }
        }

        // Assign digit value
        if (intIndex < 0 || intIndex >= integerParts.Count)
        {
          Debug.LogErrorFormat("intIndex invalid ({0} / {1})", intIndex, integerParts.Count);
        }
        else
        {
          integerParts[intIndex].SetValue(digit, nextDigits[0], nextDigits[1], nextDigits[2]);
        }
      }
      else
        integerParts[intIndex].SetValue(digit);
    }

    // Process fractions
    for (int fracPos = 0; fracPos < maxFractions; fracPos++)
    {
      // Fraction digits start right after the units digit in cleanStr.
      fracIndex = dotEquivalentPos + 1 + fracPos;
      digit = 0;
      if(fracIndex < cleanStr.Length)
      {
        digit = cleanStr[fracIndex] - '0';
      }

      // determine whether we're supposed to use transitions or not
      if(useTransitions && useTransitionsOnFractions) // we need to turn both values to true to use transition on fractions
      {
        for (int subIndex = 0; subIndex < nextDigits.Length; subIndex++)
        {
          fracIndex = dotEquivalentPos + 1 + fracPos + (subIndex + 1);
          if(fracIndex >= 0 && fracIndex < cleanStr.Length)
          {
            nextDigits[subIndex] = cleanStr[fracIndex] - '0';
          }
          else
          {
            nextDigits[subIndex] = 0;
          }
        }

        // Assign digit value
        fractionalParts[fracPos].SetValue(digit, nextDigits[0], nextDigits[1], nextDigits[2]);
      }
      else
        fractionalParts[fracPos].SetValue(digit);
    }
  }

  /// <summary>
  /// GetComponentsInChildren without includeInactive skips inactive containers. Destroy only takes
  /// effect at the end of the frame, while the lists are cleared immediately.
  /// </summary>
  private void ClearDigits()
  {
    // search for cotnainers
    ClockDigitContainerUI[] containers = GetComponentsInChildren<ClockDigitContainerUI>();
    for(int i=0; i<containers.Length; i++)
    {
      DestroyDigit(containers[i]);
    }

    // make sure
    dotPart = null;
    integerParts.Clear();
    fractionalParts.Clear();
  }

  /// <summary>
  /// Width covers every slot, including the dot. For example, widthPerDigit 50 with 3 integers and
  /// 2 fractions gives 6 slots = 300, plus padding and 5 spacings.
  /// </summary>
  public void Refit()
  {
    int numDigits = maxIntegers + maxFractions;
    if(maxFractions > 0)
      numDigits += 1; // the dot part

    float width = widthPerDigit * numDigits;

    // for optimization, we only calculate if in here, it already calculates the width even if layouter is disabled, we don't have to recalculate
    if(digitLayouter != null)
    {
      width += digitLayouter.padding.left + digitLayouter.padding.right + digitLayouter.spacing * (numDigits - 1);
    }

    Vector2 sizeDelta = rectTransform.sizeDelta;
    sizeDelta.x = width;
    rectTransform.sizeDelta = sizeDelta;
  }

  /// <summary>
  /// constantScrollMax is the largest showable value. For 3 integers and 2 fractions it is 1000 -
  /// 0.01 = 999.99.
  /// </summary>
  public void RebuildDigits()
  {
    ClearDigits();

    // create digits based on size
    
    // integer part
    ClockDigitContainerUI digit;
    for(int i=0; i<maxIntegers; i++)
    {
      digit = AddDigit();
      digit.gameObject.name = "Integer_" + i;
      integerParts.Add(digit);
    }

    // fractional part, do it only when there are fractional digits
    if(maxFractions > 0)
    {
      // dot part
      dotPart = AddDigit();
      dotPart.gameObject.name = "DotPart";
      dotPart.SetAsDot();

      // create fractional part
      for (int i=0; i<maxFractions; i++)
      {
        digit = AddDigit();
        digit.gameObject.name = "Fractional_" + i;
        fractionalParts.Add(digit);
      }
    }

    // set all easing
    TriggerEasingChanges();

    Refit();

    // we use this later for clock animations
    // take the length of decimals, substract the smallest number possible
    constantScrollMax = Mathf.Pow(10f, maxIntegers) - Mathf.Pow(10f, -maxFractions);
  }

  /// <summary>
  /// Applies only to digits that already exist. The dot part is left out.
  /// </summary>
  private void TriggerEasingChanges()
  {
    // set easing
    for(int i=0; i<integerParts.Count; i++)
      integerParts[i].UseEasing = easingEnabled;
    for(int i=0; i<fractionalParts.Count; i++)
      fractionalParts[i].UseEasing = easingEnabled;
  }

  /// <summary>
  /// SetParent keeps world scale by default, so local scale is reset to match the prefab.
  /// </summary>
  private ClockDigitContainerUI AddDigit()
  {
    ClockDigitContainerUI newDigit = GameObject.Instantiate<ClockDigitContainerUI>(digitPrefab);
    newDigit.transform.SetParent(transform);
    newDigit.transform.localScale = Vector3.one;
    return newDigit;
  }

  private void DestroyDigit(ClockDigitContainerUI digit)
  {
    if(digit==null)
      return;

    GameObject.Destroy(digit.gameObject);
  }
}
