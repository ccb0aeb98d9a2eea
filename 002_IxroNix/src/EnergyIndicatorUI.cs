/*
 * Animates a fill-bar indicator: a new target value is eased in, and each intermediate value sets
 * the main fill, fades in a secondary fill past its threshold and shakes the bar while the value
 * stays past the shake threshold. The shake coroutine offsets and rotates transformationRoot
 * around the position stored in Awake, and disabling the object stops both the shake and any
 * running tween. With invertedThresholds set, low values also count as past a threshold.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using IxroNix;

public class EnergyIndicatorUI : MonoBehaviour
{
    [SerializeField] protected RectTransform transformationRoot;
    [SerializeField] private Image mainFill;
    [SerializeField] private Image secondaryFill;
    [SerializeField] protected Easing.Mode easingMode;
    [SerializeField] protected bool invertedThresholds;
    [SerializeField] protected float smoothTime = 1f;

    [Range(0, 1)]
    [SerializeField] protected float shakeValueThreshold = 0.8f;
    [SerializeField] protected float shakeMaxOffset = 40f;
    [SerializeField] protected float shakeMaxRotation = 10f;

    [Range(0, 1)]
    [SerializeField] protected float secondaryFillThreshold = 0.8f;

    /// <summary>
    /// Rest position for shakes; Awake must store it before any SetOffset call.
    /// </summary>
    private Vector2 defaultPosition;
    protected float perlinSeed = -1f;

    protected Coroutine shakeRoutine;

    protected float normalizedValue;

    protected int tweenID = -1;


    protected virtual void Awake()
    {
        defaultPosition = transformationRoot.localPosition;
        perlinSeed = UnityEngine.Random.Range(0f, 1000f);
    }

    private void OnDisable()
    {
        StopShake();
        if (tweenID >= 0)
        {
            TweenTG.Stop(tweenID);
        }
    }

    public virtual float NormalizedValue
    {
        get { return normalizedValue; }
        set
        {

            if (tweenID >= 0)
            {
                TweenTG.Stop(tweenID);
            }

            // Starting from the value shown right now lets a target set mid-tween continue from
            // the partial position instead of jumping.
            float from = normalizedValue;
            float to = value;

            tweenID = TweenTGManager.Instance.StartTween(-smoothTime, t =>
            {
                SetValue(EasingUtility.Interpolate(from, to, t, easingMode));
            }, 
            ()=>
            {
                tweenID = -1;
            });
        }
    }

    /// <summary>
    /// Skips the shake and secondary-fill handling and leaves a running tween alone, whose next
    /// step would overwrite this value.
    /// </summary>
    public void SetDirect(float value)
    {
        normalizedValue = value;
        mainFill.fillAmount = value;
    }

    private void SetValue(float normalizedValue)
    {
        this.normalizedValue = normalizedValue;

        mainFill.fillAmount = normalizedValue;

        // Each call past the threshold restarts the shake coroutine, and only when the object is
        // active in the hierarchy.
        if (normalizedValue > shakeValueThreshold || (invertedThresholds && normalizedValue < shakeValueThreshold) )
        {
            StopShake();
            if (gameObject.activeInHierarchy)
            {
                shakeRoutine = StartCoroutine(DoShake());
            }
        }

        if (secondaryFill != null)
        {
            if (normalizedValue > secondaryFillThreshold || (invertedThresholds && normalizedValue < secondaryFillThreshold))
            {
                SetSecondary(true);

                secondaryFill.gameObject.SetActive(true);

                if (invertedThresholds)
                {
                    secondaryFill.color = Color.Lerp(ColorTG.clearWhite, Color.white, Mathf.InverseLerp(0f, secondaryFillThreshold, normalizedValue));
                }
                else
                {
                    // With threshold 0.8, value 0.9 maps to 0.5, a half-transparent white,
                    // reaching full white at 1.
                    secondaryFill.color = Color.Lerp(ColorTG.clearWhite, Color.white, Mathf.InverseLerp(secondaryFillThreshold, 1f, normalizedValue));
                }
            } else if (secondaryFill.gameObject.activeSelf)
            {
                secondaryFill.gameObject.SetActive(false);
                SetSecondary(false);
            }
        }
    }

    protected virtual void SetSecondary(bool state)
    {

    }

    protected void SetOffset(Vector2 offset, float angle)
    {
        transformationRoot.localPosition = defaultPosition + offset;
        transformationRoot.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    protected virtual IEnumerator DoShake()
    {
        Vector2 currentShakeOffset = Vector2.zero;

        while (normalizedValue > shakeValueThreshold || (invertedThresholds && normalizedValue < shakeValueThreshold))
        {
            float currentShakeOffsetMagnitude = 0f;

            // Magnitude is 0 at the threshold and 1 at the extreme: threshold 0.8 with value 0.9
            // gives 0.5; inverted, value 0.2 gives 1 - 0.25 = 0.75.
            if (invertedThresholds)
            {
                currentShakeOffsetMagnitude = 1f - Mathf.InverseLerp(0, shakeValueThreshold, normalizedValue);
            } else
            {
                currentShakeOffsetMagnitude = Mathf.InverseLerp(shakeValueThreshold, 1, normalizedValue);
            }

            // 2n - 1 maps Perlin output of about 0..1 to about -1..1; with n = 0.75, magnitude 0.5
            // and shakeMaxOffset 40 the offset is 0.5 * 0.5 * 40 = 10 units. Unscaled time keeps
            // the shake moving when the time scale is zero.
            currentShakeOffset.x = (Mathf.PerlinNoise(Time.unscaledTime * 8, perlinSeed) - 1f) *2f + 1f;
            currentShakeOffset.y = (Mathf.PerlinNoise(perlinSeed, Time.unscaledTime * 8) - 1f) * 2f + 1f;

            float rotation = (Mathf.PerlinNoise(Time.unscaledTime * 8, Time.unscaledTime * 8) - 1f) * 2f + 1f;

            SetOffset(currentShakeOffset * currentShakeOffsetMagnitude * shakeMaxOffset, rotation * currentShakeOffsetMagnitude * shakeMaxRotation);
            yield return null;
        }

        SetOffset(Vector2.zero, 0f);
        shakeRoutine = null;
    }

    private void StopShake()
    {
        if (shakeRoutine != null)
        {
            StopCoroutine(shakeRoutine);
            SetOffset(Vector2.zero, 0f);
            shakeRoutine = null;
        }
    }


}
