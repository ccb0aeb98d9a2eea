// Stands in for GetSocial's Facebook invite plug-in (FacebookInvitePlugin), which sends invites through
// the Facebook SDK; here it is only registered.
namespace GetSocialSdk.Core
{
    public class FacebookInvitePlugin
    {
    }
}
