/*
 * Manages rider entities from the Main PlayFab catalog and tracks which owned rider is selected.
 * Ownership comes from the inherited inventory update, after which the selection is restored.
 * GetSelectedRider reads the saved rider ID from IxroNix.PlayerPrefs and falls back to the first
 * owned rider. SetSelectedRider flags the chosen entry, notifies listeners and saves its ID.
 */
using System.Collections.Generic;
using UnityEngine;
using IxroNix;
using PlayFab.ClientModels;
using PlayFab;
using UnityEngine.Events;

public class RiderDataManager : PlayFabEntityDataManager<RiderDataManager, RiderStats>
{
    /// <summary>
    /// Cached selection, null until GetSelectedRider or SetSelectedRider sets it.
    /// </summary>
    protected RiderStats selectedRider;

    protected override string playfabCatalog
    {
        get
        {
            return "Main";
        }
    }

    protected override void UpdateUserInventory(List<ItemInstance> userInventory)
    {
        base.UpdateUserInventory(userInventory);
        // Runs after the base update so that ownership checks in GetSelectedRider see the new
        // inventory.
        GetSelectedRider();
    }

    /// <summary>
    /// Refills and returns the same shared list on each call, so a list kept from an earlier call
    /// changes too.
    /// </summary>
    public override List<RiderStats> GetOwnedEntities()
    {
        if (ownedEntities == null)
            ownedEntities = new List<RiderStats>();
        ownedEntities.Clear();

        for (int i = 0; i < collection.Count; i++)
        {
            if (collection[i].isAthleteOwned())
                ownedEntities.Add(collection[i]);
        }

        return ownedEntities;
    }


    /// <summary>
    /// An unowned rider is rejected with no change. Otherwise every entry's isSelectedRider is
    /// rewritten by reference match, listeners are notified and the ID is saved. The result is true
    /// once the target was matched in the collection.
    /// </summary>
    public bool SetSelectedRider(RiderStats targetRider )
    {
        if (!targetRider.isAthleteOwned())
            return false;

        for (int i = 0; i < collection.Count; i++)
        {
            if (collection[i] == targetRider)
            {
                collection[i].isSelectedRider = true;
                selectedRider = collection[i];
            }
            else
            {
                collection[i].isSelectedRider = false;
            }
        }
        NotifyUpdatedCollection();

        IxroNix.PlayerPrefs.SetString("CurrentSelectedRider", selectedRider.playfabID);

        return selectedRider == targetRider;
        
    }

    /// <summary>
    /// Returns the cached rider when one is set. Otherwise it tries the saved ID, then the first
    /// owned rider in collection order, and returns null when no rider is owned. Any rider chosen
    /// here goes through SetSelectedRider, so its ID is saved again.
    /// </summary>
    public RiderStats GetSelectedRider()
    {
        if (selectedRider == null)
        {
            string initialSelectedRider = IxroNix.PlayerPrefs.GetString("CurrentSelectedRider");

            if (!string.IsNullOrEmpty(initialSelectedRider))
            {
                for (int i = 0; i < collection.Count; i++)
                {
                    if (collection[i].playfabID == initialSelectedRider)
                    {
                        if (collection[i].isAthleteOwned())
                        {
                            SetSelectedRider(collection[i]);
                        }
                        else
                        {
                            // The saved rider is no longer owned, so the first owned rider in the
                            // collection takes its place.
                            for(int j = 0; j < collection.Count; j++)
                            { 
                                if (collection[j].isAthleteOwned())
                                {
                                    SetSelectedRider(collection[j]);
                                    break;
                                }
                            }
                        }
                        
                        // If the saved ID matches no entry, the first owned rider is tried
                        // below.
                        break;
                    }
                }
            }

            if (selectedRider == null)
            {
                for (int j = 0; j < collection.Count; j++)
                {
                    if (collection[j].isAthleteOwned())
                    {
                        SetSelectedRider(collection[j]);
                        break;
                    }
                }
            }
        }

        return selectedRider;
    }
}
