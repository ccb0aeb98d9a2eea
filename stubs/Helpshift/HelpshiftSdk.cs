// Stands in for the Helpshift support SDK (Helpshift.HelpshiftSdk), which is not rebuilt: install,
// breadcrumbs and the user id are logged, the FAQ and conversation screens show nothing, and no support
// agent ever writes, so there are no notifications. Every call is logged with the prefix "[Helpshift]".
using UnityEngine;

namespace Helpshift
{
    public class HelpshiftSdk
    {
        static readonly HelpshiftSdk instance = new HelpshiftSdk();

        HelpshiftSdk() { }

        public static HelpshiftSdk getInstance()
        {
            return instance;
        }

        public void install()
        {
            Debug.Log("[Helpshift] install");
        }

        public void setUserIdentifier(string userIdentifier)
        {
            Debug.Log("[Helpshift] setUserIdentifier " + userIdentifier);
        }

        public void leaveBreadCrumb(string breadCrumb)
        {
            Debug.Log("[Helpshift] leaveBreadCrumb " + breadCrumb);
        }

        public int getNotificationCount(bool isAsync)
        {
            return 0;
        }

        public void showFAQs()
        {
            Debug.Log("[Helpshift] showFAQs");
        }

        public void showConversation()
        {
            Debug.Log("[Helpshift] showConversation");
        }
    }
}
