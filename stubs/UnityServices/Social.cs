// Stands in for the engine's social platform API (UnityEngine.Social, UnityEngine.SocialPlatforms): no
// platform sign-in is set up, so the local user is never authenticated.
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static readonly ILocalUser user = new LocalUser();

        public static ILocalUser localUser { get { return user; } }

        class LocalUser : ILocalUser
        {
            public bool authenticated { get { return false; } }
        }
    }
}
