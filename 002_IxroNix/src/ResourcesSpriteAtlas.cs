/*
 * Exposes an inspector-filled sprite array and registers itself with the asset bundle manager on
 * Start.
 */
using UnityEngine;

public class ResourcesSpriteAtlas : MonoBehaviour {
	public Sprite[] uiSprites;

	// Use this for initialization
	public void Start () {
		SingletonBehaviour<AssetBundleManager>.Instance.setResourcesSpriteAtlas (this);
	}
}
