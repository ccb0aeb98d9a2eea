/*
 * Plays a repeating flip on a UI image: it scales its x axis to 0, swaps to the next sprite, and
 * scales back to 1, so each sprite change happens while the image is edge-on. The first cycle
 * grows over 1 s and holds 1.5 s. Later cycles grow and shrink in spinTime and hold for
 * spinInterval.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;
using IxroNix;

public class RotatingStar : MonoBehaviour
{
    /// <summary>
    /// Index of the shown sprite. Next advances it and wraps to 0.
    /// </summary>
    int currentSprite = 0;
    public List<Sprite> sprites = new List<Sprite>();
    float spinTime = 0.15f;
    public float spinInterval = 7;
    public Easing.Mode easingModeIn;
    public Easing.Mode easingModeOut;

    RectTransform rectTransform;
    Image currentImage;

    public void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        currentImage = GetComponent<Image>();
        StartCoroutine(SpinningProcess());
    }

    /// <summary>
    /// With 3 sprites the index goes 0, 1, 2, 0. The list needs at least one sprite.
    /// </summary>
    void Next()
    {
        currentSprite = currentSprite < sprites.Count - 1 ? currentSprite + 1 : 0;
        currentImage.sprite = sprites[currentSprite];
    }

    public IEnumerator SpinningProcess()
    {
        // Starts collapsed on x so the first grow-in begins from nothing.
        transform.localScale = new Vector3(0, 1, 1);

        yield return new WaitForTween(TweenTG.Tween(transform, TransformVector3.Scale, Axis3.x, 0, 1, 1f, easingModeIn));
        yield return new WaitForSeconds(1.5f);
        yield return new WaitForTween(TweenTG.Tween(transform, TransformVector3.Scale, Axis3.x, 1, 0, spinTime, easingModeOut));
        // The sprite is swapped only after the shrink finishes, while the x scale is 0.
        Next();
        while (true)
        {
            yield return new WaitForTween(TweenTG.Tween(transform, TransformVector3.Scale, Axis3.x, 0, 1, spinTime, easingModeIn));
            yield return new WaitForSeconds(spinInterval);
            yield return new WaitForTween(TweenTG.Tween(transform, TransformVector3.Scale, Axis3.x, 1, 0, spinTime, easingModeOut));
            Next();
        }
    }
}
