/*
 * Holds Canvas and CanvasScaler settings as an asset; CommonCanvas copies each field onto its own
 * components in PropagateSettings.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasUtilityScriptableObject : ScriptableObject
{
	public RenderMode renderMode;
	public bool pixelPerfect;
	public CanvasScaler.ScaleMode uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
	public Vector2 referenceResolution = new Vector2(1920f, 1080f);
	public CanvasScaler.ScreenMatchMode screenMatchMode;
	public float match = 0.5f;
	public float referencePixelsPerUnit = 100f;
}
