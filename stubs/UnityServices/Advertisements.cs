// Stands in for Unity Ads (UnityEngine.Advertisements): an ad is always ready; Show plays nothing and
// reports Finished to the result callback on the next frame, while isShowing is true until then. Only a
// test's own call to TestOnlyReportNextAs makes the next ad report another result.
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
        static ShowResult nextResult = ShowResult.Finished;

        public static bool isShowing { get; private set; }

        /// <summary>Only tests call this: the next ad shown reports this result (a viewer who skips it, an ad
        /// that fails) instead of Finished.</summary>
        public static void TestOnlyReportNextAs(ShowResult result)
        {
            nextResult = result;
        }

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
            ShowResult result = nextResult;
            nextResult = ShowResult.Finished;
            EngineHost.Later(() =>
            {
                isShowing = false;
                if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(result);
            });
        }
    }
}
