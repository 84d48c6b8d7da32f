// Stand-in for the Unity engine's social API (UnityEngine.Social, UnityEngine.SocialPlatforms), kept here with the Google Play Games stand-in: the local user authenticates.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public string userName { get; } = Environment.UserName;
            public string id { get; } = "local-" + Environment.UserName;
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback(true);
            }
        }

        public static ILocalUser localUser { get; } = new LocalUser();
    }
}
