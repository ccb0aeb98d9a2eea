// Stands in for the GetSocial SDK (GetSocialSdk.Core.GetSocial), a social and invite service that is not
// rebuilt: Init succeeds on a later frame, the invite dialog shows nothing (the referral data of the
// last invite is kept, for tests to read), and referral data arrives only when a test's own call to
// TestOnlyReceiveReferralData hands it to the registered listener, as the SDK would for an app opened
// through an invite. Every call is logged with the prefix "[GetSocial]".
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GetSocialSdk.Core
{
    public class GetSocial
    {
        public static GetSocial Instance { get; } = new GetSocial();

        Action<List<Dictionary<string, string>>> referralDataListener;

        public bool IsInitialized { get; private set; }
        public CurrentUser CurrentUser { get; } = new CurrentUser();

        /// <summary>The referral data the last invite carried; null before any invite.</summary>
        public Dictionary<string, string> LastInviteReferralData { get; private set; }

        GetSocial() { }

        public void Init(Action onSuccess, Action onFailure)
        {
            Debug.Log("[GetSocial] Init");
            EngineHost.Later(() =>
            {
                IsInitialized = true;
                if (onSuccess != null) onSuccess();
            });
        }

        public void RegisterPlugin(string providerId, FacebookInvitePlugin plugin)
        {
            Debug.Log("[GetSocial] RegisterPlugin " + providerId);
        }

        public void SetOnReferralDataReceivedListener(Action<List<Dictionary<string, string>>> listener)
        {
            Debug.Log("[GetSocial] SetOnReferralDataReceivedListener");
            referralDataListener = listener;
        }

        /// <summary>Only tests call this: the app was opened through an invite carrying this referral data.</summary>
        public void TestOnlyReceiveReferralData(List<Dictionary<string, string>> referralData)
        {
            if (referralDataListener != null) referralDataListener(referralData);
        }

        public void InviteFriendsUsingProvider(string providerId, string subject, string text, byte[] image, Dictionary<string, string> referralData)
        {
            Debug.Log("[GetSocial] InviteFriendsUsingProvider " + providerId + " (" + (referralData == null ? 0 : referralData.Count) + " referral fields)");
            LastInviteReferralData = referralData == null ? null : new Dictionary<string, string>(referralData);
        }
    }
}
