/*
 * Holds one bull's catalog data, its simulation stats with derived difficulty tiers, a lazily
 * built lineup model, and ride statistics kept per bull. Populate fills the fields from catalog
 * JSON and then loads saved statistics from IxroNix.PlayerPrefs under playfabID plus
 * "_statistics". IncrementStats updates those statistics and saves them again at once. The lineup
 * model is loaded asynchronously; callers either poll or queue a callback that fires when the load
 * finishes.
 */
using IxroNix;
using System;
using UnityEngine;

public class BullStats : AthleteEntityData {
	[Serializable]
	public struct SimulationProperties {
		/// <summary>
		/// MAX_STATS normalizes the summed stats, while the TIER values are upper bounds on that
		/// raw sum used by GetRoundedTier.
		/// </summary>
		const float NUM_TIERS = 4f;
		const float MAX_STATS = 12f;
		const float TIER_1 = 5f;
		const float TIER_2 = 9f;
		const float TIER_3 = 11f;

		public float agility;
		public float aggressiveness;
		public float power;
		public SignatureMove signatureMove;


		float GetTotalStats () {
			return agility + aggressiveness + power;
		}

		public float GetNormalizedDifficulty () {
			return GetTotalStats () / MAX_STATS;
		}

		/// <summary>
		/// The normalized difficulty is eased, then multiplied by NUM_TIERS, giving a continuous
		/// value up to 4 instead of the whole-number tier.
		/// </summary>
		public float GetTieredDifficulty () {
			return EasingUtility.Interpolate (0f, 1f, GetNormalizedDifficulty (), Easing.Mode.EASE_OUT_CUBIC) * NUM_TIERS;
		}

		/// <summary>
		/// Bounds are exclusive, so a sum of 2+3+4 = 9 is not below 9 but is below 11, giving tier
		/// 3; a sum of exactly 5 gives tier 2.
		/// </summary>
		public int GetRoundedTier () {
			float stats = GetTotalStats ();
			if (stats < TIER_1)
				return 1;
			if (stats < TIER_2)
				return 2;
			if (stats < TIER_3)
				return 3;
			return 4;
		}
	}

	public Size size;
	public SimulationProperties simulationProperties;

	public string breed;
	public string weight; //KG
	public int born; //either variable with age or just age
	public string status;

	//default 0 to 1 percentage values
	public float riddenPercentage;
	public float buckoffPercentage;
	public float averageBuckoffTime; //seconds;
	public float averageScore;
	public float rating;
	/// <summary>
	/// Kept as a float so GetRidePercentage divides in floating point, for example 3 successes over
	/// 4 rides gives 0.75 rather than 0.
	/// </summary>
	float numSuccess; //number of times a rider sat for the whole time;
	int numRides = 0;

	float totalPoints = 0f;

	GameObject lineUpAsset = null;
	/// <summary>
	/// Callbacks queued while the lineup model loads; cleared after each delivery so none fires
	/// twice.
	/// </summary>
	event Action <GameObject> deliverLineupAsset;

	/// <summary>
	/// The callback is queued first; if the model already exists, every queued callback runs now
	/// and true is returned, otherwise a load starts if none is running and the callback runs when
	/// PreloadLineupAsset finishes.
	/// </summary>
	public bool GetLineupAsset (Action <GameObject> deliverAsset) {
		deliverLineupAsset += deliverAsset;

		if (lineUpAsset != null)
        {
            deliverLineupAsset(lineUpAsset);
            deliverLineupAsset = null;
            return true;
        }
		else if (!loadingLineupAsset) {
			PreloadLineupAsset ();
		}
		return false;
	}

	/// <summary>
	/// Polling form of GetLineupAsset; it also starts the load, so repeated calls until true are
	/// enough to get the model built.
	/// </summary>
	public bool FinishedLoadingLineupAsset () {
		if (lineUpAsset != null)
            return true;
		else if (!loadingLineupAsset) 
			PreloadLineupAsset ();
		return false;
	}

	/// <summary>
	/// Guards against starting a second load while one is running; cleared once the lineup prefab
	/// has been instantiated.
	/// </summary>
	bool loadingLineupAsset = false;
	public void PreloadLineupAsset () {
		if (loadingLineupAsset)
			return;
		loadingLineupAsset = true;
		// The lineup prefab is instantiated inactive, then the horns are requested; the flag is
		// cleared and callbacks fire right after that request, so callers may get the model before
		// horns and material are attached.
		SingletonBehaviour<ResourceManager>.Instance.LoadAssetAsync <GameObject> (ResourceManager.GetFullPath (ResourceManager.AssetFolder.LINEUP_PREFAB, "BullGenericMedium"), delegate (GameObject obj) {
			lineUpAsset = GameObject.Instantiate (obj);
			lineUpAsset.SetActive (false);

			if (lineUpAsset == null)  Debug.Log ("LinupAsset=null");

			SingletonBehaviour<ResourceManager>.Instance.LoadAssetAsync <GameObject> (ResourceManager.GetFullPath (ResourceManager.AssetFolder.HORNS, graphicAssetName), delegate (GameObject hornPrefab) {
				GameObject horns = GameObject.Instantiate (hornPrefab);
				LineUpController lineupController = lineUpAsset.GetComponent<LineUpController> ();
				// Parenting with worldPositionStays false and then zeroing the local rotation and
				// position places the horns exactly on the anchor.
				horns.transform.SetParent (lineupController.hornAnchor.transform, false);
				horns.transform.localEulerAngles = Vector3.zero;
				horns.transform.localPosition = Vector3.zero;

				Material mat = SingletonBehaviour<AssetBundleManager>.Instance.GetMaterialAsset (ResourceManager.GetFullPath (ResourceManager.AssetFolder.MATERIAL, graphicAssetName));
				// The texture is replaced only when the flag is set and the bundle holds the
				// lower-cased asset name.
				if (SingletonBehaviour<AssetBundleManager>.Instance.dontLoadTextureFromAssetbundel && SingletonBehaviour<AssetBundleManager>.Instance.FindAssetInBundel(graphicAssetName.ToLower()))
					mat.mainTexture = SingletonBehaviour<AssetBundleManager>.Instance.GetBullTexture (graphicAssetName);

				lineupController.skinnedMeshRenderer.material = mat;
				horns.GetComponent<MeshRenderer> ().material = mat;
			});

			loadingLineupAsset = false;

			if (deliverLineupAsset != null) {
				deliverLineupAsset (lineUpAsset);
				deliverLineupAsset = null;
			}
		});
	}

	/// <summary>
	/// Synchronous variant: it instantiates from the asset bundle directly, overwrites the cached
	/// model with a new instance on each call, and attaches the horns later.
	/// </summary>
	public GameObject GetLineupAsset () {
		lineUpAsset = GameObject.Instantiate (SingletonBehaviour<AssetBundleManager>.Instance.GetGameObjectAsset (ResourceManager.GetFullPath (ResourceManager.AssetFolder.LINEUP_PREFAB, "BullGenericMedium")));
		lineUpAsset.SetActive (false);

		if (lineUpAsset == null)  Debug.Log ("LinupAsset=null");

		SingletonBehaviour<ResourceManager>.Instance.LoadAssetAsync <GameObject> (ResourceManager.GetFullPath (ResourceManager.AssetFolder.HORNS, graphicAssetName), delegate (GameObject hornPrefab) {
			GameObject horns = GameObject.Instantiate (hornPrefab);
			LineUpController lineupController = lineUpAsset.GetComponent<LineUpController> ();
			horns.transform.SetParent (lineupController.hornAnchor.transform, false);
			horns.transform.localEulerAngles = Vector3.zero;
			horns.transform.localPosition = Vector3.zero;

			Material mat = SingletonBehaviour<AssetBundleManager>.Instance.GetMaterialAsset (ResourceManager.GetFullPath (ResourceManager.AssetFolder.MATERIAL, graphicAssetName));
			if (SingletonBehaviour<AssetBundleManager>.Instance.dontLoadTextureFromAssetbundel && SingletonBehaviour<AssetBundleManager>.Instance.FindAssetInBundel(graphicAssetName.ToLower()))
				mat.mainTexture = SingletonBehaviour<AssetBundleManager>.Instance.GetBullTexture (graphicAssetName);

			lineupController.skinnedMeshRenderer.material = mat;
			horns.GetComponent<MeshRenderer> ().material = mat;
		});

		return lineUpAsset;
	}

	void LoadBullStatistics () {
		// An empty or missing string leaves the counters as they are; a missing field inside the
		// JSON resets that counter to 0.
		string data = IxroNix.PlayerPrefs.GetString (playfabID + "_statistics");
		if (!string.IsNullOrEmpty (data)) {
			JSONObject json = new JSONObject (data);
			numRides = json.HasField ("numRides") ? (int)json ["numRides"].numericValue : 0;
			numSuccess = json.HasField ("numSuccess") ? (int)json ["numSuccess"].numericValue : 0;
			totalPoints = json.HasField ("totalPoints") ? json ["totalPoints"].numericValue : 0;
		}
	}

	void SaveBullStatistics () {
		JSONObject toSave = new JSONObject ();
		toSave.AddField ("numRides", numRides);
		toSave.AddField ("numSuccess", numSuccess);
		toSave.AddField ("totalPoints", totalPoints);

		IxroNix.PlayerPrefs.SetString (playfabID + "_statistics", toSave.ToString ());
	}

	/// <summary>
	/// Called once per ride; the score is added to the running total and everything is saved right
	/// away.
	/// </summary>
	public void IncrementStats (bool success, float score) {
		numRides++;
		if (success)
			numSuccess++;
		totalPoints += score;
		SaveBullStatistics ();
	}

	public enum Size {
		UNDEFINED,
		SMALL,
		MEDIUM,
		LARGE,
		SPECIAL
	}

	public enum SignatureMove {
		NONE,
		SPECIAL_AIRTIME,
		LINEUP
	}

	public override void Populate (JSONObject source) {
		base.Populate (source);

		// Simulation stats may be nested under "Properties" or sit at the top level of the same
		// object.
		if (source.HasField ("Properties"))
			PopulateSimulationProperties (source ["Properties"]);
		else
			PopulateSimulationProperties (source);

		// The text must match a Size member name exactly, since Enum.Parse throws on an unknown
		// name; empty text keeps the current size.
		string data = source ["Size"].stringValue;
		if (!string.IsNullOrEmpty (data))
			this.size = (Size)Enum.Parse (typeof (Size), 		data);



		this.breed = source ["Breed"].stringValue;
		this.weight = source ["Weight"].stringValue;
		this.born = (int)source ["Born"].numericValue;
		this.status = source ["Status"].stringValue;


		this.riddenPercentage = source ["RiddenPercentage"].numericValue;
		this.buckoffPercentage = source ["BuckoffPercentage"].numericValue;
		this.averageBuckoffTime = source ["AverageBuckoffTime"].numericValue;
		this.averageScore = source ["AverageScore"].numericValue;
		this.rating = source ["Rating"].numericValue;

		// Saved ride statistics are loaded last, after the catalog fields have been read.
		LoadBullStatistics ();
	}

	void PopulateSimulationProperties (JSONObject properties) {
		simulationProperties.agility = 		properties ["Agility"].numericValue;
		simulationProperties.aggressiveness = properties ["Aggressiveness"].numericValue;
		simulationProperties.power = 		properties ["Power"].numericValue;

		string data = properties ["SignatureMove"].stringValue;
		if (!string.IsNullOrEmpty (data))
			simulationProperties.signatureMove = (SignatureMove)Enum.Parse (typeof (SignatureMove), data);
	}

	public enum SimulationProperty {
		AGILITY,
		AGGRESSIVENESS,
		POWER
	}

	/// <summary>
	/// Stats are shown as whole numbers times 100, for example an agility of 0.5 displays as 50.
	/// </summary>
	public int GetDisplayProperty (SimulationProperty property) {
		switch (property) {
			case SimulationProperty.AGILITY:
				return Mathf.RoundToInt (simulationProperties.agility * 100);
			case SimulationProperty.AGGRESSIVENESS:
				return Mathf.RoundToInt (simulationProperties.aggressiveness * 100);
			case SimulationProperty.POWER:
				return Mathf.RoundToInt (simulationProperties.power * 100);
		}
		return 0;
	}

	public int GetNumRides () {
		return numRides;
	}

	public float GetRidePercentage () {
		// With no rides recorded, 0 is returned, which avoids dividing by zero.
		if (numRides == 0)
			return 0;
		return numSuccess / numRides;
	}

	public float GetTotalPoints () {
		return totalPoints;
	}
}
