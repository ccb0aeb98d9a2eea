/*
 * Applies shared canvas settings to the Canvas and CanvasScaler on this object. At Start it fills
 * any unassigned references, taking components from this object and the data from the Resources
 * asset CanvasUtilityData, then copies every setting across. PropagateSettings is public, so it
 * can be run again after CanvasData is replaced.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommonCanvas : MonoBehaviour {

    [SerializeField]
    Canvas canvas;
	[SerializeField]
	CanvasScaler canvasScaler;
	[SerializeField][HideInInspector]
	CanvasUtilityScriptableObject canvasData;
	public CanvasUtilityScriptableObject CanvasData{ get{ return canvasData;} set {canvasData = value;}}

    void Start ()
    {
        // Reset must come first so PropagateSettings sees filled references; Unity also sends
        // Reset when the component is added or reset in the editor.
        Reset();
		PropagateSettings();
    }


    void Reset()
	{
		if(canvas == null)
		{
            canvas = GetComponent<Canvas>();
		}
		if(canvasScaler == null)
		{
			canvasScaler = GetComponent<CanvasScaler>();
		}
		if(canvasData == null)
		{
			canvasData = Resources.Load<CanvasUtilityScriptableObject>("CanvasUtilityData");
		}
	}
	
	public void PropagateSettings()
	{
		// If any reference is missing, nothing is copied and the canvas keeps its authored
		// settings.
		if(canvasData == null || canvas == null || canvasScaler == null)
		{
			return;
		}
		
		canvas.renderMode = canvasData.renderMode;
		canvas.pixelPerfect = canvasData.pixelPerfect;
		canvasScaler.uiScaleMode = canvasData.uiScaleMode;
		canvasScaler.referenceResolution = canvasData.referenceResolution;
		canvasScaler.screenMatchMode = canvasData.screenMatchMode;
		canvasScaler.matchWidthOrHeight = canvasData.match;
		canvasScaler.referencePixelsPerUnit = canvasData.referencePixelsPerUnit;
	}
}
