/*
 * Maps each modal type to an asset path and caches the loaded prefab for each type. GetModalPrefab
 * loads a type on its first request through LoadModalPrefab, which asks the asset bundle manager
 * for the asset at the matching path. Only non-null results are cached, so a failed load is logged
 * and tried again on the next request for that type.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModalManager : SingletonBehaviour<ModalManager>
{
    public enum ModalType
    {
        BASIC,
        CONNECTION_ERROR,
        ERROR,
        NOFUNDS,
        OK,
        REWARD
    }

    public const string RESOURCES_MODAL_BASIC = "Prefabs/UtilityPanels/ModalBasic";
    public const string RESOURCES_MODAL_CONNECTIONERROR = "Prefabs/UtilityPanels/ModalBasicConnectionError";
    public const string RESOURCES_MODAL_ERROR = "Prefabs/UtilityPanels/ModalBasicError";
    public const string RESOURCES_MODAL_NOFUNDS = "Prefabs/UtilityPanels/ModalBasicNoFunds";
    public const string RESOURCES_MODAL_OK = "Prefabs/UtilityPanels/ModalBasicOk";
    public const string RESOURCES_MODAL_REWARD = "Prefabs/UtilityPanels/ModalReward";

    /// <summary>
    /// Holds the prefabs loaded so far; a type is added only after a non-null load, so ContainsKey
    /// means a prefab was found.
    /// </summary>
    private Dictionary<ModalType, GameObject> m_loadedPrefabs = new Dictionary<ModalType, GameObject>();

    protected override void Init()
    {
        //Prefabs are loaded lazily on first request.
    }

    public GameObject GetModalPrefab(ModalType type)
    {
        if(!m_loadedPrefabs.ContainsKey(type))
        {
            var prefab = LoadModalPrefab(type);
            if (prefab != null)
            {
                m_loadedPrefabs.Add(type, prefab);
            }
            else
            {
                Debug.LogError("Unable to load modal prefab for type " + type);
            }

            // On failure this returns null and nothing is cached.
            return prefab;
        }

        return m_loadedPrefabs[type];
    }

    private GameObject LoadModalPrefab(ModalType type)
    {
        switch (type)
        {
            case ModalType.BASIC:
                return AssetBundleManager.Instance.GetGameObjectAsset(RESOURCES_MODAL_BASIC);
            case ModalType.CONNECTION_ERROR:
                return AssetBundleManager.Instance.GetGameObjectAsset(RESOURCES_MODAL_CONNECTIONERROR);
            case ModalType.ERROR:
                return AssetBundleManager.Instance.GetGameObjectAsset(RESOURCES_MODAL_ERROR);
            case ModalType.NOFUNDS:
                return AssetBundleManager.Instance.GetGameObjectAsset(RESOURCES_MODAL_NOFUNDS);
            case ModalType.OK:
                return AssetBundleManager.Instance.GetGameObjectAsset(RESOURCES_MODAL_OK);
            case ModalType.REWARD:
                return AssetBundleManager.Instance.GetGameObjectAsset(RESOURCES_MODAL_REWARD);
        }
        // Reached only for a value outside the listed cases, such as an integer cast to ModalType.
        return null;
    }
}
