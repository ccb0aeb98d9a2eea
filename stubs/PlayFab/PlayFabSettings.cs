// Stands in for the PlayFab client SDK's settings: the title the client logs in to.
namespace PlayFab
{
    public static class PlayFabSettings
    {
        /// <summary>The title id a login request uses when it names none.</summary>
        public static string TitleId;
    }
}
