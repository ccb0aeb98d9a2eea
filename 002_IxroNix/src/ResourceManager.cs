/*
 * Maps fixed asset identifiers and folder categories to resource paths, and wraps loading for bull
 * prefabs and bull animator overrides. Init fills the inherited predefinedPaths table. The prefab
 * wrappers turn a bull size into one identifier and pass it to the inherited LoadAsset or
 * LoadAssetAsync. Animator overrides come from the AssetBundleManager singleton instead, using
 * paths built by GetFullPath, which other classes also call to build lineup prefab paths.
 */
using UnityEngine;
using System;

public class ResourceManager : GenericResourceManager<ResourceManager, ResourceManager.PredefinedAsset>
{
    /// <summary>
    /// Number of generic animator variants. Random.Range with int arguments excludes the upper
    /// bound, so only indices 0 to 2 are drawn.
    /// </summary>
    const int NUM_GENERIC_SPECIAL_MOVES = 3;

    
	#region Types And Enums
	
	/// <summary>
	/// Identifiers for assets with a fixed path. NONE gets no entry in predefinedPaths.
	/// </summary>
	public enum PredefinedAsset
	{
		NONE,
		
		PREFAB_BULL_GENERIC_SMALL,
		PREFAB_BULL_GENERIC_MEDIUM,
		PREFAB_BULL_GENERIC_LARGE, 
        PREFAB_BULL_GENERIC_SPECIAL,
        PREFAB_RIDER_GENERIC_MEDIUM,

		SETTINGS_BULLANIMATIONS,
		SETTINGS_GAMEPLAY,
        SETTINGS_GAMEPLAY_ARCADE,
        SETTINGS_GAMEPLAY_TUTORIAL
	}
	
	/// <summary>
	/// Folder categories understood by GetFullPath. NONE matches no case there, so the asset name
	/// comes back unchanged.
	/// </summary>
	public enum AssetFolder
	{
		NONE,
		LINEUP_PREFAB,
        HORNS,
        GAMEPLAY_PREFAB, 
        ANIMATIONS, 
        MATERIAL
	}
	
	#endregion
    #region Init
    /// <summary>
    /// Registers a path for each predefined asset except NONE. Settings assets carry no folder
    /// prefix, unlike the prefabs under Prefabs/.
    /// </summary>
    protected override void Init()
	{
		predefinedPaths.Add(PredefinedAsset.PREFAB_BULL_GENERIC_SMALL, "Prefabs/BullGenericSmall" );
		predefinedPaths.Add(PredefinedAsset.PREFAB_BULL_GENERIC_MEDIUM, "Prefabs/BullGenericMedium" );
		predefinedPaths.Add(PredefinedAsset.PREFAB_BULL_GENERIC_LARGE, "Prefabs/BullGenericLarge" );
        predefinedPaths.Add(PredefinedAsset.PREFAB_BULL_GENERIC_SPECIAL, "Prefabs/BullGenericSpecial");

        predefinedPaths.Add(PredefinedAsset.PREFAB_RIDER_GENERIC_MEDIUM, "Prefabs/RiderGenericMedium");

        predefinedPaths.Add(PredefinedAsset.SETTINGS_BULLANIMATIONS, "BullAnimationsSettings");
		predefinedPaths.Add(PredefinedAsset.SETTINGS_GAMEPLAY, "GameplaySettings");
		predefinedPaths.Add(PredefinedAsset.SETTINGS_GAMEPLAY_ARCADE, "ArcadeSettings");
        predefinedPaths.Add(PredefinedAsset.SETTINGS_GAMEPLAY_TUTORIAL, "TutorialSettings");
    }
	
	#endregion
    #region Methods
    //predefined asset loading wrappper methods
    public GameObject GetBullPrefab(BullStats.Size size)
	{
		// SMALL, LARGE and SPECIAL each have their own prefab. Every other size, including
		// UNDEFINED, falls back to the medium prefab.
		switch (size)
		{
		case BullStats.Size.SMALL: return LoadAsset<GameObject>(PredefinedAsset.PREFAB_BULL_GENERIC_SMALL); 
		case BullStats.Size.LARGE: return LoadAsset<GameObject>(PredefinedAsset.PREFAB_BULL_GENERIC_LARGE); 
        case BullStats.Size.SPECIAL: return LoadAsset<GameObject>(PredefinedAsset.PREFAB_BULL_GENERIC_SPECIAL);

        case BullStats.Size.UNDEFINED: 
		default: return LoadAsset<GameObject>(PredefinedAsset.PREFAB_BULL_GENERIC_MEDIUM); 
		}
	}

	/// <summary>
	/// Uses the same size-to-prefab mapping as GetBullPrefab, but the result reaches onCompletion
	/// instead of being returned, so the two switches have to be kept in step.
	/// </summary>
	public void GetBullPrefabAsync(BullStats.Size size, Action<GameObject> onCompletion)
	{
		switch (size)
		{
		case BullStats.Size.SMALL: LoadAssetAsync<GameObject>(PredefinedAsset.PREFAB_BULL_GENERIC_SMALL, onCompletion); break;
		case BullStats.Size.LARGE: LoadAssetAsync<GameObject>(PredefinedAsset.PREFAB_BULL_GENERIC_LARGE, onCompletion); break;
        case BullStats.Size.SPECIAL: LoadAssetAsync<GameObject>(PredefinedAsset.PREFAB_BULL_GENERIC_SPECIAL, onCompletion); break;

        case BullStats.Size.UNDEFINED: 
		default: LoadAssetAsync<GameObject>(PredefinedAsset.PREFAB_BULL_GENERIC_MEDIUM, onCompletion); break;
		}
	}

	public AnimatorOverrideController GetBullAnimator(BullStats.SignatureMove signatureMove)
	{
		// NONE and any unlisted move pick a generic variant at random on each call. For example, a
		// draw of 2 gives Animations/AnimC_Bull_Generic_2, so repeated calls can return different
		// controllers.
		switch(signatureMove)
		{
		    case BullStats.SignatureMove.NONE:
		    default:
                return SingletonBehaviour<AssetBundleManager>.Instance.GetGenericAsset<AnimatorOverrideController>((ResourceManager.GetFullPath(ResourceManager.AssetFolder.ANIMATIONS, "Bull_Generic_" +  UnityEngine.Random.Range(0, NUM_GENERIC_SPECIAL_MOVES))));
			case BullStats.SignatureMove.SPECIAL_AIRTIME:
                return SingletonBehaviour<AssetBundleManager>.Instance.GetGenericAsset<AnimatorOverrideController>((ResourceManager.GetFullPath(ResourceManager.AssetFolder.ANIMATIONS, "Bull_Special_AirTime") ));
		case BullStats.SignatureMove.LINEUP:
                return SingletonBehaviour<AssetBundleManager>.Instance.GetGenericAsset<AnimatorOverrideController>((ResourceManager.GetFullPath(ResourceManager.AssetFolder.ANIMATIONS, "Lineup_Bull") ));
		}
	}

	/// <summary>
	/// Prefixes the name with a folder path and a type prefix. For example, HORNS with "Long" gives
	/// "Prefabs/Horns/Horn_Long".
	/// </summary>
	public static string GetFullPath(AssetFolder af, string assetName)
	{
		switch(af)
		{
		case AssetFolder.LINEUP_PREFAB: return "Prefabs/Lineup/Lineup_" + assetName;
        case AssetFolder.HORNS: return "Prefabs/Horns/Horn_" + assetName;
            case AssetFolder.GAMEPLAY_PREFAB: return "Prefabs/Gameplay/Gameplay_" + assetName;
            case AssetFolder.MATERIAL: return "Materials/Mat_" + assetName;
			case AssetFolder.ANIMATIONS: return "Animations/AnimC_" + assetName;
		}
		return assetName;
	}

    #endregion
}
