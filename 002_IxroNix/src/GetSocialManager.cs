/*
 * Connects to GetSocial at startup, logs any referral data it delivers and records that data with
 * PlayFab. HandleReferralData waits for PlayFab login and writes an on_referral_data PlayStream
 * event. It then reads the stored referral history from user data, appends the new batch with a
 * receive timestamp and writes the whole history back. ShowInviteDialog opens a Facebook invite
 * that carries the current PlayFab player ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GetSocialSdk.Core;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using IxroNix;
using static IxroNix.UtilityTG;
using UnityEngine;

public class GetSocialManager : SingletonBehaviour<GetSocialManager>
{
	public LogObject LogObj = new LogObject(Color.cyan, "GetSocial");
	/// <summary>
	/// Key under which ShowInviteDialog attaches the inviting player's PlayFab ID to the invite
	/// properties.
	/// </summary>
	public static readonly string REFERRAL_USER = "ReferralUser";

	protected override void Init()
	{
		base.Init();
		LogObj.Log("Attempting to login to GetSocial");
		// Registered before Init; ShowInviteDialog invites through this same "facebook" provider
		// name.
		GetSocial.Instance.RegisterPlugin("facebook", new FacebookInvitePlugin());
		GetSocial.Instance.Init(
			delegate
			{
				LogObj.Log("Logged in to GetSocial");
				// The referral listener is set only after a successful init; if init fails,
				// nothing handles referral data this session.
				GetSocial.Instance.SetOnReferralDataReceivedListener(OnGotReferralData);
			},
			delegate {
				LogObj.LogError("Failed to login to GetSocial");
			});
	}

	private void OnGotReferralData(List<Dictionary<string, string>> referralData)
	{
		LogObj.Log("Got referral data");
		for (int i = 0; i < referralData.Count; i++)
		{
			foreach (KeyValuePair<string, string> field in referralData[i])
			{
				LogObj.Log("[{0}] {1} => {2}", i, field.Key, field.Value);
			}
		}
		StartCoroutine(HandleReferralData(referralData));
	}

	private IEnumerator HandleReferralData(List<Dictionary<string, string>> referralData)
	{
		LogObj.Log("Reporting referral data to PlayFab");
		// Both login callbacks clear the flag, so the real login state is checked afterwards and
		// the coroutine stops if login failed.
		bool waiting = true;
		PlayFabManager.Instance.EnsureLogin(
			delegate
			{
				waiting = false;
			},
			delegate (PlayFabError e)
			{
				waiting = false;
			});
		while (waiting) yield return null;
		if (!PlayFabClientAPI.IsClientLoggedIn()) yield break;

		//	Write an event to PlayStream
		WriteClientPlayerEventRequest eventRequest = new WriteClientPlayerEventRequest();
		eventRequest.EventName = "on_referral_data";
		eventRequest.Body = new Dictionary<string, object>();
		eventRequest.Body.Add("ReferralData", referralData);
		waiting = true;
		// A failed event write is logged but does not stop the run; the history update below still
		// goes ahead.
		PlayFabClientAPI.WritePlayerEvent(eventRequest,
			delegate (WriteEventResponse eventResponse) {
				waiting = false;
			},
			delegate (PlayFabError e) {
				PlayFabManager.Instance.HandleError(e);
				LogObj.LogError("Failed to send referral event to PlayFab");
				waiting = false;
			});
		while (waiting) yield return null;


		//	Check UserData for referral data
		List<List<Dictionary<string, string>>> allReferralData = null;
		// If the fetch fails, the error handler logs it and the coroutine stops without
		// overwriting the stored history.
		bool fetchFailed = false;
		yield return PlayFabDataManager.Instance.FetchUserDataValue(new string[] { PlayFabDataManager.USERDATAKEY_REFERRALDATA },
			delegate (Dictionary<string, string> userDataResponse)
			{
				var referralDataDataString = "";
				if (userDataResponse.TryGetValue(PlayFabDataManager.USERDATAKEY_REFERRALDATA, out referralDataDataString))
				{
					allReferralData = JsonWrapper.DeserializeObject<List<List<Dictionary<string, string>>>>(referralDataDataString);
				}
			},
			delegate
			{
				LogObj.LogError("Failed to fetch referral data from PlayFab");
				fetchFailed = true;
			});
		if (fetchFailed) yield break;
		// A missing key leaves the result null, so the history starts empty; e.g. a first referral
		// leads to a stored list holding one batch.
		if (allReferralData == null) allReferralData = new List<List<Dictionary<string, string>>>();
		Dictionary<string, string> metadata = new Dictionary<string, string>();
		// Seconds since the Unix epoch in UTC, truncated to int. It is appended as the last
		// dictionary of the batch, which also changes the list the listener passed in.
		metadata.Add("ReceivedTimestamp", ((int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds).ToString());
		referralData.Add(metadata);
		allReferralData.Add(referralData);
		//	Update UserData
		yield return PlayFabDataManager.Instance.SetUserDataValue<string>(PlayFabDataManager.USERDATAKEY_REFERRALDATA, JsonWrapper.SerializeObject(allReferralData));
		LogObj.Log("Finished reporting referral data to PlayFab");
	}

	public void ShowInviteDialog()
	{
		LogObj.Log("Attempting to show friend invite dialog");
		if (GetSocial.Instance.IsInitialized) {
			var properties = new Dictionary<string, string>();
			properties.Add(REFERRAL_USER, PlayFabManager.Instance.GetPlayfabPlayerID());
			GetSocial.Instance.InviteFriendsUsingProvider("facebook", null, null, null, properties);
		}
		else {
			LogObj.LogError("Failed to show invite dialog; GetSocial not initialized");
		}
	}
}
