// Stands in for Unity Ads (UnityEngine.Advertisements): an ad is always ready; Show plays nothing and
// reports Finished to the result callback on the next frame, while isShowing is true until then.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
        public string gamerSid { get; set; }
    }

    public static class Advertisement
    {
        public static bool isShowing { get; private set; }

        public static bool IsReady()
        {
            return true;
        }

        public static void Show()
        {
            Show(null, null);
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("[Advertisement] Show " + (placementId ?? "(default placement)"));
            isShowing = true;
            EngineHost.Later(() =>
            {
                isShowing = false;
                if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(ShowResult.Finished);
            });
        }
    }
}
