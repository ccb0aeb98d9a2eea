/*
 * Scrolls a RawImage's texture by moving its UV rect at scroll units per unscaled second, so the
 * scrolling continues even when time scale is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollOffset : MonoBehaviour 
{
	[SerializeField]
	private RawImage image;
	[SerializeField]
	private Vector2 scroll;

	private void Update()
	{
		Rect newUV = image.uvRect;
        newUV.position += scroll * Time.unscaledDeltaTime;
		image.uvRect = newUV;
	}
}
