// Stands in for the GetSocial SDK's user identity (GetSocialSdk.Core.UserIdentity): a provider id and
// its access token.
namespace GetSocialSdk.Core
{
    public class UserIdentity
    {
        internal string ProviderId { get; private set; }

        UserIdentity(string providerId)
        {
            ProviderId = providerId;
        }

        /// <summary>The Facebook token only proves the login to GetSocial's server, which is not rebuilt, so it is not kept.</summary>
        public static UserIdentity CreateFacebookIdentity(string accessToken)
        {
            return new UserIdentity("facebook");
        }
    }
}
