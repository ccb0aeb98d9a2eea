// Stands in for the GetSocial SDK (GetSocialSdk.Core.GetSocial), a social and invite service that is not
// rebuilt: Init succeeds on a later frame, the invite dialog shows nothing, no referral data ever
// arrives. Every call is logged with the prefix "[GetSocial]".
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GetSocialSdk.Core
{
    public class GetSocial
    {
        public static GetSocial Instance { get; } = new GetSocial();

        public bool IsInitialized { get; private set; }
        public CurrentUser CurrentUser { get; } = new CurrentUser();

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

        /// <summary>Referral data comes only from an app opened through an invite, so the listener is never called.</summary>
        public void SetOnReferralDataReceivedListener(Action<List<Dictionary<string, string>>> listener)
        {
            Debug.Log("[GetSocial] SetOnReferralDataReceivedListener");
        }

        public void InviteFriendsUsingProvider(string providerId, string subject, string text, byte[] image, Dictionary<string, string> referralData)
        {
            Debug.Log("[GetSocial] InviteFriendsUsingProvider " + providerId + " (" + (referralData == null ? 0 : referralData.Count) + " referral fields)");
        }
    }
}
