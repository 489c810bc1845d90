/*
 * Returns a dummy client inside the Unity editor, where the config is not used; any other platform
 * gets a native client built from the config and an Android client.
 */
using GooglePlayGames.BasicApi;
using GooglePlayGames.Android;
using GooglePlayGames.Native;

using GooglePlayGames.OurUtils;

namespace GooglePlayGames
{
    internal class PlayGamesClientFactory
    {
        /// <summary>
        /// Gets the platform-specific Play Games client
        /// </summary>
        internal static IPlayGamesClient GetPlatformPlayGamesClient(PlayGamesClientConfiguration config)
        {
            if (UnityEngine.Application.isEditor)
            {
                /* Running in editor - return a dummy client */
                Logger.d("Creating IPlayGamesClient in editor, using DummyClient.");
                return new DummyClient();
            }
            else
            {
                Logger.d("Creating Android IPlayGamesClient Client");
                // Every non-editor platform takes this branch, not only Android.
                return new NativeClient(config, new AndroidClient());
            }
        }
    }
}
