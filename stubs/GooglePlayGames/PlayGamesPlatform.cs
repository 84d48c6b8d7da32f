// Stand-in for the Google Play Games plugin (GooglePlayGames): sign-in through Social.localUser; tokens are made from the local user's id.
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public bool requestIdToken;
        public bool requestServerAuthCode;

        public class Builder
        {
            PlayGamesClientConfiguration config;

            /// <summary>
            /// The scope is dropped here, while the plugin's builder adds it to the scopes it
            /// requests.
            /// </summary>
            public Builder AddOauthScope(string scope)
            {
                return this;
            }

            public Builder RequestIdToken()
            {
                config.requestIdToken = true;
                return this;
            }

            public Builder RequestServerAuthCode(bool forceRefresh)
            {
                config.requestServerAuthCode = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return config;
            }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesClientConfiguration configuration;

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance { get; private set; }

        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            configuration = config;
        }

        public static PlayGamesPlatform Activate()
        {
            if (Instance == null)
                Instance = new PlayGamesPlatform();
            return Instance;
        }

        public string GetIdToken()
        {
            return configuration.requestIdToken && Social.localUser.authenticated ? "idtoken-" + Social.localUser.id : null;
        }

        public string GetServerAuthCode()
        {
            return configuration.requestServerAuthCode && Social.localUser.authenticated ? "authcode-" + Social.localUser.id : null;
        }
    }
}
