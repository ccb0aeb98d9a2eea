/*
 * After login, fetches up to 100 PlayFab title news items and turns those whose title contains
 * "ANT" into typed news objects. Each item's body is parsed as JSON, and its Type field picks the
 * subclass. The new item is then scheduled and kept in a list, while items whose id matches a
 * stored uniqueID are skipped. Each subclass reads its own fields from the JSON in its
 * constructor.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using System;

public class TitleNewsManager : SingletonBehaviour<TitleNewsManager>
{
	List<AdvancedNewsItem> advancedNewsItems;
	/// <summary>
	/// The list must exist before EnsureLogin runs, because the login callback can lead to items
	/// being parsed and added.
	/// </summary>
	protected override void Init()
	{
		advancedNewsItems = new List<AdvancedNewsItem> ();
		LoadSavedData ();
		PlayFabManager.Instance.EnsureLogin (RefreshNews, null);
		base.Init();
	}

	void RefreshNews()
	{
		// Both callbacks run asynchronously; a failure only writes a log line.
		PlayFabClientAPI.GetTitleNews (new GetTitleNewsRequest { Count = 100 }, OnTitleNewsResult, PrintError);
		Debug.Log ("Refreshing news");
	}

	void LoadSavedData ()
	{
		
	}

	void PrintError(PlayFabError error)
	{
		Debug.Log ("TitleNewsManager playfab error: " + error.HttpCode + " description " + error.ErrorMessage);
	}

	void OnTitleNewsResult(GetTitleNewsResult result)
	{
		List<TitleNewsItem> activeNews = result.News;
		for (int i = 0; i < activeNews.Count; i++) 
		{
			// The match is case-sensitive and may occur anywhere in the title.
			if (activeNews[i].Title.Contains ("ANT")) {
				ParseANT (activeNews[i]);
			}
		}
	}
	void ParseANT(TitleNewsItem item)
	{
		JSONObject jsonAsset = new JSONObject(item.Body);
		string typeString = jsonAsset["Type"].stringValue;

		if (GetANT (item.NewsId) == null) 
		{
			NewsItemType nit = NewsItemType.unknown;
			// Tries enum values 0 to 4 in order and stops at the first whose name equals the Type
			// string exactly.
			for (int i = 0; i < 5; i++) {
				nit = (NewsItemType)i;
				if (typeString == nit.ToString()) {
					break;
				}
			}

			// The unknown case, and any type without a case here, leave nitem null, so nothing is
			// scheduled or stored.
			AdvancedNewsItem nitem = null;
			switch (nit) 
			{
			case NewsItemType.unknown:
				break;
			case NewsItemType.worldevent:
				nitem = new WorldEventNewsItem (NewsItemType.worldevent, jsonAsset);
				break;
			case NewsItemType.bundlepromotion:
				nitem = new BundlePromotionNewsItem (NewsItemType.bundlepromotion, jsonAsset);
				break;
			case NewsItemType.tournament:
				nitem = new TournamentNewsItem (NewsItemType.tournament, jsonAsset);
				break;
			case NewsItemType.freerotation:
				nitem = new FreePromotionNewsItem (NewsItemType.freerotation, jsonAsset);
				break;
			}
			if (nitem != null) { 
				nitem.ScheduleEvent ();
				advancedNewsItems.Add (nitem);
			}
		}
	}

	/// <summary>
	/// Linear search by uniqueID; returns null when no stored item matches.
	/// </summary>
	AdvancedNewsItem GetANT(string UniqueID)
	{
		for (int i=0; i<advancedNewsItems.Count; i++) 
		{
			if (advancedNewsItems[i].uniqueID == UniqueID) 
			{ 
				return advancedNewsItems[i];
			}
		}
		return null;
	}
}

/// <summary>
/// Base for parsed news items; ScheduleEvent does nothing unless a subclass overrides it.
/// </summary>
class AdvancedNewsItem
{
	private NewsItemType newsItemType;
	public string uniqueID;
	private JSONObject content;

	public AdvancedNewsItem(NewsItemType newsItemType, JSONObject content)
	{
		this.newsItemType = newsItemType;
		this.content = content;
	}

	public virtual void ScheduleEvent()
	{
		
	}
}

class WorldEventNewsItem : AdvancedNewsItem
{
	private DateTime date;
	private string locationDescription;
	private string message;
	private string URL;

	public WorldEventNewsItem(NewsItemType newsItemType, JSONObject content) : base(newsItemType, content)
	{
		// DateTime.Parse throws a FormatException on an unparsable string, so no item is created
		// in that case.
		this.date = DateTime.Parse (content ["DateTime"].stringValue);
		this.locationDescription = content ["LocationDescription"].stringValue;
		this.message = content ["Message"].stringValue;
		this.URL = content ["URL"].stringValue;
	}
}

class BundlePromotionNewsItem : AdvancedNewsItem
{
	private DateTime endDate;
	private string promotedBundle;
	private float priceModifier;

	public BundlePromotionNewsItem(NewsItemType newsItemType, JSONObject content) : base(newsItemType, content)
	{
		this.endDate = DateTime.Parse(content["EndDate"].stringValue);
		this.priceModifier = content ["priceModifier"].numericValue;
	}
}

class FreePromotionNewsItem : AdvancedNewsItem
{
	private DateTime endDate;
	private string promotedBundle;
	private float priceModifier;

	public FreePromotionNewsItem(NewsItemType newsItemType, JSONObject content) : base(newsItemType, content)
	{
		this.endDate = DateTime.Parse(content["EndDate"].stringValue);
		this.priceModifier = content ["priceModifier"].numericValue;
	}
}
