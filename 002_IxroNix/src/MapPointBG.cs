/*
 * Sets a stage's map background to the sprite named by the stage's override. If there is no
 * override, or it fails to load, a random entry from the serialized pool is used instead. Only
 * that random path makes its own material copy and sets its grayscale value: 0 when enabled, 1
 * otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MapPointBG : MonoBehaviour
{
	[SerializeField]
	private Image bgImage;

	private string bgBasePath = "UI/CampaignBackgrounds/";

	private Material usedMaterial;

	[SerializeField]
	private List<string> defaultRandomPool = new List<string>();

	public void SetupBG(CampaignStage campaignData, bool enabled)
	{
		if (!string.IsNullOrEmpty(campaignData.overrideBG))
		{
			var overrideBG = AssetBundleManager.Instance.GetSpriteAsset(bgBasePath + campaignData.overrideBG);
			if (overrideBG != null)
			{
				bgImage.sprite = overrideBG;
				return;
			}
			else
			{
				Debug.LogErrorFormat("Failed to find campaign bg asset '{0}', defaulting to random by list.", campaignData.overrideBG);
			}
		}

		// No override
		string picked = defaultRandomPool[Random.Range(0, defaultRandomPool.Count)];
		bgImage.sprite = AssetBundleManager.Instance.GetSpriteAsset(bgBasePath + picked);
		usedMaterial = new Material(bgImage.material);
		usedMaterial.SetFloat("_Grayscale", enabled ? 0 : 1);
		bgImage.material = usedMaterial;
	}
}
