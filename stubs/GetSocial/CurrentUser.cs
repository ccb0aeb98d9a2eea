// Stands in for the GetSocial SDK's current user (GetSocialSdk.Core.CurrentUser): identity, name and
// avatar changes answer success on a later frame. The local user owns every identity, so there is
// never a conflict. Every call is logged with the prefix "[GetSocial]".
using System;
using UnityEngine;

namespace GetSocialSdk.Core
{
    public class CurrentUser
    {
        public enum AddIdentityConflictResolutionStrategy { Remote }

        internal CurrentUser() { }

        /// <summary>onConflict gets the current and the remote user's ids and a resolve action.</summary>
        public void AddUserIdentity(UserIdentity identity, Action<UserIdentity> onComplete, Action<string> onFailure,
            Action<string, string, Action<AddIdentityConflictResolutionStrategy>> onConflict)
        {
            Debug.Log("[GetSocial] AddUserIdentity " + identity.ProviderId);
            EngineHost.Later(() =>
            {
                if (onComplete != null) onComplete(identity);
            });
        }

        public void SetDisplayName(string displayName, Action onSuccess, Action<string> onFailure)
        {
            Debug.Log("[GetSocial] SetDisplayName " + displayName);
            EngineHost.Later(() =>
            {
                if (onSuccess != null) onSuccess();
            });
        }

        public void SetAvatarUrl(string avatarUrl, Action onSuccess, Action<string> onFailure)
        {
            Debug.Log("[GetSocial] SetAvatarUrl " + avatarUrl);
            EngineHost.Later(() =>
            {
                if (onSuccess != null) onSuccess();
            });
        }
    }
}
