/*
 * Keeps a camera's pixel rect matching this panel's on-screen rectangle, both every frame and
 * whenever the panel resizes. It also shows or hides the camera's GameObject along with the
 * panel's enable state and its tween-in and tween-out.
 */
using UnityEngine;

public class RectTransformViewPort : BasePanelUI 
{
	public Camera targetCamera;

	private void Update()
	{
		UpdateCameraRect ();
	}

	public void UpdateCameraRect()
	{
		if (targetCamera == null)
			return;
		targetCamera.pixelRect = RectTransformToScreenSpace (transform as RectTransform);
	}

	public void OnEnable()
	{
		if (targetCamera == null) {
			Debug.Log ("targetCamera is null");
			return;
		}

		targetCamera.gameObject.SetActive (true);
	}

	public void OnDisable()
	{
		if (targetCamera != null)
			targetCamera.gameObject.SetActive (false);
	}

	protected override void OnTweenOutComplete ()
	{
		targetCamera.gameObject.SetActive (false);
	}

	protected override void OnTweenInBegin ()
	{
		targetCamera.gameObject.SetActive (true);
	}

	protected void OnRectTransformDimensionsChange()
	{
		UpdateCameraRect ();
	}

	/// <summary>
	/// Treats position as the centre and subtracts half the scaled size. For example, a 200x100
	/// rect at scale 1 and position (500,300) gives a rect starting at (400,250) with size 200x100.
	/// This assumes a centred pivot and a position given in screen pixels.
	/// </summary>
	public static Rect RectTransformToScreenSpace(RectTransform transform)
	{
		Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
		return new Rect((Vector2)transform.position - (size * 0.5f), size);
	}
}
