// Stands in for the Facebook SDK's settings asset (FacebookSettings, reached here from Facebook.Unity).
namespace Facebook.Unity
{
    public static class FacebookSettings
    {
        /// <summary>The app id of the settings asset; "0" is what the SDK holds until an app is set up.</summary>
        public static string AppId { get { return "0"; } }
    }
}
