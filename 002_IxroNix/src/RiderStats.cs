/*
 * Describes one rider: catalog stats read in Populate, an equipped card setup, a lazily loaded
 * lineup model and running statistics. The setup has six action slots and two consumable slots.
 * Slots 0 to 2 hold the saved deck, and slots 3 to 5 hold temporary cards equipped under the
 * rider's ID plus "temp". The setup is stored as JSON under playfabID + "setup" and reread by
 * LoadSetup at the start of each card or stat getter. Statistics are saved under playfabID +
 * "_statistics" after each increment and reloaded in Populate.
 */
using IxroNix;
using PlayFab.ClientModels;

public class RiderStats : AthleteEntityData
{

    /// <summary>
    /// Names the three base stats. Each one maps to a pair of action slots, n and n + 3.
    /// </summary>
    public enum SimulationProperty
    {
        COMPOSURE,
        BALANCE,
        STRENGTH
    }

    /// <summary>
    /// Base stats held as fractions, e.g. 0.6 shows as 60 in GetDisplayProperty.
    /// </summary>
    public float composure;
    public float balance;
    public float strength;
    public string nationality;
    public string weight;
    public string height;
    public int born;
    public string status;
    public float riddenPercentage;
    public float buckoffPercentage;
    public float averageBuckoffTime;
    public float averageScore;
    public float rating;

    /// <summary>
    /// A toast fires when the streak reaches a multiple of 5, and when prize money or points cross
    /// a multiple of 250000 or 1000 respectively.
    /// </summary>
    const int TOAST_STREAK_INTERVAL = 5;
    const int TOAST_PM_INTERVAL = 250000;
    const int TOAST_TOTALPOINTS_INTERVAL = 1000;

    int currentRideStreak;
    int totalPrizeMoneyEarned;
    float totalPoints;

    /// <summary>
    /// Instantiated, inactive lineup model handed to every GetLineupAsset caller. It stays null
    /// until a load finishes.
    /// </summary>
    UnityEngine.GameObject lineUpAsset;
    bool loadingLineupAsset;
    /// <summary>
    /// Multicast delegate of callers waiting for the lineup model. Each is invoked once when the
    /// model is ready, and then the delegate is cleared.
    /// </summary>
    System.Action<UnityEngine.GameObject> deliverLineupAsset;

    CardAction[] actionCards;
    CardConsumable[] consumableCards;

    public bool isSelectedRider;
    bool hasSetupChanged = true;

    #region Setup
    /// <summary>
    /// Refreshes the setup from saved data, then makes sure a six-slot array exists. Empty slots
    /// are null.
    /// </summary>
    public CardAction[] GetActionCards()
    {
        LoadSetup();
        if (actionCards == null)
            actionCards = new CardAction[6];
        return actionCards;
    }

    /// <summary>
    /// Two slots. Slot 1 can hold the same card as slot 0 after a load only when that card's count
    /// is above 1.
    /// </summary>
    public CardConsumable[] GetConsumableCards()
    {
        LoadSetup();
        if (consumableCards == null)
            consumableCards = new CardConsumable[2];

        return consumableCards;
    }

	/// <summary>
	/// slot must be 0 to 5, or the array index throws. card must be a CardAction, or the cast
	/// throws InvalidCastException.
	/// </summary>
	public void SetActionCard(Card card, int slot)
	{
		if (actionCards == null)
			actionCards = new CardAction[6];

		//if there was an other card in that slot consume that card
		if(actionCards[slot] != null && actionCards[slot] != card)
		{
			SingletonBehaviour<CardsActionManager>.Instance.ConsumeItem(actionCards[slot], 1);
		}
		
		actionCards[slot] = (CardAction)card;
        // Slots 0 to 2 equip under playfabID alone and slots 3 to 5 under playfabID + "temp". For
        // example, rider "R1" in slot 4 equips as "R1temp".
        actionCards[slot].TryEquip(playfabID + (slot >= 3 ? "temp" : string.Empty));
		
		SaveSetup();
	}

	/// <summary>
	/// Clears a ride's temporary cards. Each card in slots 3 to 5 is consumed once and unequipped
	/// from the temp ID, then the slot is set to null. Slots 0 to 2 are left as they are.
	/// </summary>
	public void ConsumeActionCards()
	{
		if(actionCards != null)
		{
			//consume all action cards in the temp sectino of the stack
			for(int i=3; i < 6; i++)
			{
				if(actionCards[i] != null)
				{
					SingletonBehaviour<CardsActionManager>.Instance.ConsumeItem(actionCards[i], 1);
					actionCards[i].UnEquip(this.playfabID + "temp");
				}

				actionCards[i] = null;
			}	
		}

		//while we are at it, also save the now empty temp cards
		SaveSetup();
    }
	

    /// <summary>
    /// Unlike action cards, there is no equip or consume step here. slot must be 0 or 1.
    /// </summary>
    public void SetConsumableCard(Card card, int slot)
    {
		if (consumableCards == null)
            consumableCards = new CardConsumable[2];

        consumableCards[slot] = (CardConsumable)card;

		SaveSetup();
    }

    /// <summary>
    /// Writes every slot, with empty ones as an empty string, so that LoadSetup can tell a cleared
    /// slot from a filled one and set it to null.
    /// </summary>
    void SaveSetup()
    {
        hasSetupChanged = true;

        if (actionCards == null)
            actionCards = new CardAction[6];

        JSONObject newTeam = new JSONObject();
        newTeam.AddField("ActionCard0", actionCards[0] != null ? actionCards[0].playfabID : string.Empty);
        newTeam.AddField("ActionCard1", actionCards[1] != null ? actionCards[1].playfabID : string.Empty);
        newTeam.AddField("ActionCard2", actionCards[2] != null ? actionCards[2].playfabID : string.Empty);

		//"we should always save temporary cards in a seperated slot so we can restore the saved cards during the rides and restore original deck state aftewards
        newTeam.AddField("ActionCard3", actionCards[3] != null ? actionCards[3].playfabID : string.Empty);
        newTeam.AddField("ActionCard4", actionCards[4] != null ? actionCards[4].playfabID : string.Empty);
        newTeam.AddField("ActionCard5", actionCards[5] != null ? actionCards[5].playfabID : string.Empty);

		if(consumableCards == null) 
			consumableCards = new CardConsumable[2];

        newTeam.AddField("CardConsumable0", consumableCards[0] != null ? consumableCards[0].playfabID : string.Empty);
        newTeam.AddField("CardConsumable1", consumableCards[1] != null ? consumableCards[1].playfabID : string.Empty);
        
        PlayerPrefs.SetString(playfabID + "setup", newTeam.ToString());
    }

    /// <summary>
    /// Leaves the arrays untouched when no setup is saved. Action slots are rebuilt from the saved
    /// IDs. A found card that equips replaces the slot, and an empty ID unequips and clears it. An
    /// ID whose card is missing or fails to equip leaves the slot as it was.
    /// </summary>
    void LoadSetup()
    {
        string json = PlayerPrefs.GetString(playfabID + "setup");
        if (!string.IsNullOrEmpty(json))
        {
            JSONObject team = new JSONObject(json);
            // The consumable keys are optional in the saved JSON, while all six action keys are
            // read directly.
            string[] cardIds =
            {
                team["ActionCard0"].stringValue,
                team["ActionCard1"].stringValue,
                team["ActionCard2"].stringValue,
                team["ActionCard3"].stringValue,
                team["ActionCard4"].stringValue,
                team["ActionCard5"].stringValue,
                team.HasField("CardConsumable0") ? team["CardConsumable0"].stringValue : string.Empty,
                team.HasField("CardConsumable1") ? team["CardConsumable1"].stringValue : string.Empty
            };
			
            if (actionCards == null)
                actionCards = new CardAction[6];

            for (int i = 0; i < 6; i++)
            {
                if (!string.IsNullOrEmpty(cardIds[i]))
                {
                    CardAction card = SingletonBehaviour<CardsActionManager>.Instance.GetItemOfPlayfabID(cardIds[i]);
                    if (card != null)
                    {
                        if(card.TryEquip(playfabID + (i >= 3 ? "temp" : string.Empty)))
						{
							actionCards[i] = card;
	                    }
                    }
                }
                else
                {
					//if the save data doesn't contain a card we want to make sure there is no card in memory either
					if(actionCards[i] != null)
						actionCards[i].UnEquip(playfabID + (i >= 3 ? "temp" : string.Empty));
					
					actionCards[i] = null;
                }
            }

            // A fresh array, so consumables missing from the save are dropped. Slot 0 ends up null
            // when its ID finds no card.
            consumableCards = new CardConsumable[2];

            if (!string.IsNullOrEmpty(cardIds[6]))
            {
                CardConsumable card = SingletonBehaviour<CardsConsumablesManager>.Instance.GetItemOfPlayfabID(cardIds[6]);
                consumableCards[0] = card;
            }

            if (!string.IsNullOrEmpty(cardIds[7]))
            {
                CardConsumable card = SingletonBehaviour<CardsConsumablesManager>.Instance.GetItemOfPlayfabID(cardIds[7]);
                if (card != null)
                {
                    // The same card in both slots needs at least two copies. With a count of 1,
                    // slot 1 stays empty.
                    if (card == consumableCards[0])
                    {
                        if (card.count > 1)
                            consumableCards[1] = card;
                    }
                    else
                    {
                        consumableCards[1] = card;
                    }
                }
            }
        }

        hasSetupChanged = false;
    }

    #endregion Setup
    #region Assets

    /// <summary>
    /// The callback is queued before the check, so on a cache hit it is delivered through the
    /// queue, and the queue is cleared afterwards.
    /// </summary>
    public bool GetLineupAsset(System.Action<UnityEngine.GameObject> deliverAsset)
    {
        // Returns true when the model was already loaded and delivered at once. A false result
        // means the callback waits for PreloadLineupAsset, which is started here unless a load is
        // already running.
        deliverLineupAsset += deliverAsset;
        if (lineUpAsset != null)
        {
            deliverLineupAsset(lineUpAsset);
            deliverLineupAsset = null;

            return true;
        }
        else
        {
            if (!loadingLineupAsset)
                PreloadLineupAsset();

            return false;
        }
    }

    /// <summary>
    /// Polling form of the same check: reports whether the model is ready, and starts the load if
    /// it is neither loaded nor loading.
    /// </summary>
    public bool FinishedLoadingLineupAsset()
    {
        if (lineUpAsset != null)
            return true;
        else
        {
            if (!loadingLineupAsset)
                PreloadLineupAsset();

            return false;
        }
    }

    /// <summary>
    /// loadingLineupAsset keeps overlapping calls from starting a second load. On completion the
    /// prefab is instantiated and textured when bundle textures are kept separate. The copy is then
    /// deactivated, the flag is cleared and the queued callbacks are flushed once.
    /// </summary>
    public void PreloadLineupAsset()
    {
        if (loadingLineupAsset)
            return;

        loadingLineupAsset = true;
        
        SingletonBehaviour<ResourceManager>.Instance.LoadAssetAsync<UnityEngine.GameObject>(ResourceManager.GetFullPath(ResourceManager.AssetFolder.LINEUP_PREFAB, graphicAssetName), (g) =>
        {
            lineUpAsset = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(g);

            // Textures are applied to the instantiated copy in lineUpAsset, not to the source
            // prefab g.
            if (SingletonBehaviour<AssetBundleManager>.Instance.dontLoadTextureFromAssetbundel && SingletonBehaviour<AssetBundleManager>.Instance.FindAssetInBundel((graphicAssetName + "_body").ToLower()) )
            {
                
                // Texture names are graphicAssetName plus "_body" and "_head". The bundle check
                // above uses the lowercased body name.
                RiderMaterial material = lineUpAsset.GetComponent<RiderMaterial>();
                if (material != null)
                {
                    material.SetBodyTexture(SingletonBehaviour<AssetBundleManager>.Instance.GetRiderTexture(graphicAssetName + "_body"));
                    material.SetHeadTexture(SingletonBehaviour<AssetBundleManager>.Instance.GetRiderTexture(graphicAssetName + "_head"));
                }
                else
                {
                    UnityEngine.Debug.Log("Cant find Material on rider");
                }
            }

            

            // Stored inactive, so every receiver gets a hidden object and activates it itself.
            lineUpAsset.SetActive(false);
            loadingLineupAsset = false;

            if (deliverLineupAsset != null)
            {
                deliverLineupAsset(lineUpAsset);
                deliverLineupAsset = null;
            }
		});

	}

    /// <summary>
    /// Synchronous variant that instantiates a fresh copy from the asset bundle on every call,
    /// replacing the earlier lineUpAsset reference. It skips the texture step used by
    /// PreloadLineupAsset and flushes any callbacks still waiting with this copy.
    /// </summary>
    public UnityEngine.GameObject GetLineupAsset()
    {
        lineUpAsset = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(SingletonBehaviour<AssetBundleManager>.Instance.GetGameObjectAsset(ResourceManager.GetFullPath(ResourceManager.AssetFolder.LINEUP_PREFAB, graphicAssetName)));

        lineUpAsset.SetActive(false);
        loadingLineupAsset = false;

        if (deliverLineupAsset != null)
        {
            deliverLineupAsset(lineUpAsset);
            deliverLineupAsset = null;
        }

        return lineUpAsset;
    }

    #endregion
    #region Statistics
    /// <summary>
    /// An amount of 0 resets the streak, and any other amount adds to it. For example, going from 4
    /// to 5 or from 9 to 10 shows a toast, while reaching 6 does not.
    /// </summary>
    public void IncrementRideStreak(int amount)
    {
        if (amount == 0)
        {
            currentRideStreak = 0;
        }
        else
        {
            currentRideStreak += amount;
        }

        if (currentRideStreak >= TOAST_STREAK_INTERVAL && currentRideStreak % TOAST_STREAK_INTERVAL == 0)
        {
            SimpleSingletonBehaviour<GenericToastManager>.Instance.ShowToast(name, "STREAK: " + currentRideStreak );
        }

        SaveRiderStatistics();
    }

    public void IncrementPrizeMoney(int amount)
    {
        // The toast test detects a passed multiple of 250000 by the remainder shrinking. Adding
        // 20000 to 240000 compares 240000 with 260000 % 250000 = 10000, so a toast shows.
        if (totalPrizeMoneyEarned % TOAST_PM_INTERVAL > (totalPrizeMoneyEarned + amount) % TOAST_PM_INTERVAL)
        {
            SimpleSingletonBehaviour<GenericToastManager>.Instance.ShowToast(name, "PRIZEMONEY EARNED: " + (totalPrizeMoneyEarned + amount));
        }
        totalPrizeMoneyEarned += amount;

        SaveRiderStatistics();
    }

    public void IncrementTotalPoints(float amount)
    {
        // Same remainder test on floats with a 1000 interval. For example, 990.5 + 20 gives 1010.5
        // % 1000 = 10.5, which is less than 990.5, so a toast shows the total with two decimals.
        if (totalPoints % TOAST_TOTALPOINTS_INTERVAL > (totalPoints + amount) % TOAST_TOTALPOINTS_INTERVAL)
        {
            SimpleSingletonBehaviour<GenericToastManager>.Instance.ShowToast(name, "TOTAL POINTS EARNED: " + (totalPoints + amount).ToString("F2"));
        }
        totalPoints += amount;

        SaveRiderStatistics();
    }

    /// <summary>
    /// Called after each increment, so the save reflects every change to the three values.
    /// </summary>
    void SaveRiderStatistics()
    {
        JSONObject riderStatistics = new JSONObject();
        riderStatistics.AddField("currentRideStreak", currentRideStreak);
        riderStatistics.AddField("totalPrizeMoneyEarned", totalPrizeMoneyEarned);
        riderStatistics.AddField("totalPoints", totalPoints);

        PlayerPrefs.SetString(playfabID + "_statistics", riderStatistics.ToString());
    }

    public int GetRiderStreak()
    {
        return currentRideStreak;
    }

    public int GetPrizeMoneyEarned()
    {
        return totalPrizeMoneyEarned;
    }

    public float GetTotalPointsGained()
    {
        return totalPoints;
    }

    /// <summary>
    /// Missing fields become 0. Without saved JSON, the in-memory values are left as they are.
    /// </summary>
    void LoadRiderStatistics()
    {
        string json = PlayerPrefs.GetString(playfabID + "_statistics");
        if (!string.IsNullOrEmpty(json))
        {
            JSONObject statistics = new JSONObject(json);
            currentRideStreak = statistics.HasField("currentRideStreak") ? (int)statistics["currentRideStreak"].numericValue : 0;
            totalPrizeMoneyEarned = statistics.HasField("totalPrizeMoneyEarned") ? (int)statistics["totalPrizeMoneyEarned"].numericValue : 0;
            totalPoints = statistics.HasField("totalPoints") ? statistics["totalPoints"].numericValue : 0;
        }
    }

    #endregion

    #region Init
    /// <summary>
    /// Required fields are read by indexer. Statistics are loaded after the base fields, under a
    /// key built from playfabID.
    /// </summary>
    public override void Populate(JSONObject source)
    {
        base.Populate(source);

        composure = source["Composure"].numericValue;
        balance = source["Balance"].numericValue;
        strength = source["Strength"].numericValue;
        nationality = source["Nationality"].stringValue;
        weight = source["Weight"].stringValue;
        height = source["Height"].stringValue;
        born = (int)source["Born"].numericValue;
        status = source["Status"].stringValue;
        averageScore = source["AverageScore"].numericValue;
        riddenPercentage = source["RiddenPercentage"].numericValue;
        rating = source["Rating"].numericValue;
        LoadRiderStatistics();
    }
    #endregion Init
    #region getter
    /// <summary>
    /// Adds the two matching slots' modifiers, read as percentages, to the base stat. For example,
    /// composure 0.6 with modifiers 5 and 10 gives 15 * 0.01 + 0.6 = 0.75. The setup is reloaded
    /// first, so the result follows the saved slots.
    /// </summary>
    public float GetSimulationProperty (SimulationProperty property)
    {
        LoadSetup();
        if (actionCards == null)
            actionCards = new CardAction[6];

        int bonus = 0;

        switch (property)
        {
            case SimulationProperty.COMPOSURE:
                bonus = (actionCards[0]!=null? actionCards[0].primaryStatModifier:0) + (actionCards[3] != null ? actionCards[3].primaryStatModifier : 0);
                return bonus * 0.01f + composure;
            case SimulationProperty.BALANCE:
                bonus = (actionCards[1] != null ? actionCards[1].primaryStatModifier:0) + (actionCards[4] != null ? actionCards[4].primaryStatModifier : 0);
                return bonus * 0.01f + balance;
            case SimulationProperty.STRENGTH:
                bonus = (actionCards[2] != null ? actionCards[2].primaryStatModifier : 0) + (actionCards[5] != null ? actionCards[5].primaryStatModifier : 0);
                return bonus * 0.01f + strength;
            default:
                return 0.0f;
        }
    }

    /// <summary>
    /// Uses the same slot pairs as GetSimulationProperty but returns the raw modifier sum, e.g. 15
    /// in the example there.
    /// </summary>
    public int GetDisplayBonus(SimulationProperty property)
    {
        LoadSetup();
        if (actionCards == null)
            actionCards = new CardAction[6];

        int bonus = 0;

        switch (property)
        {
            case SimulationProperty.COMPOSURE:
                bonus = (actionCards[0] != null ? actionCards[0].primaryStatModifier : 0) + (actionCards[3] != null ? actionCards[3].primaryStatModifier : 0);
                return bonus;
            case SimulationProperty.BALANCE:
                bonus = (actionCards[1] != null ? actionCards[1].primaryStatModifier : 0) + (actionCards[4] != null ? actionCards[4].primaryStatModifier : 0);
                return bonus;
            case SimulationProperty.STRENGTH:
                bonus = (actionCards[2] != null ? actionCards[2].primaryStatModifier : 0) + (actionCards[5] != null ? actionCards[5].primaryStatModifier : 0);
                return bonus;
            default:
                return 0;
        }
    }


    /// <summary>
    /// Returns the base stat only, with no card bonus, scaled to a whole number: 0.6 gives 60.
    /// RoundToInt rounds exact halves to the even integer.
    /// </summary>
    public int GetDisplayProperty (SimulationProperty property)
    {
        switch (property)
        {
            case SimulationProperty.COMPOSURE:
                 return UnityEngine.Mathf.RoundToInt ( composure * 100);
            case SimulationProperty.BALANCE:
                 return UnityEngine.Mathf.RoundToInt(balance * 100);
            case SimulationProperty.STRENGTH:
                 return UnityEngine.Mathf.RoundToInt (strength * 100);
            default:
                return 0;
        }
    }
    #endregion
}
