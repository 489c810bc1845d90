// Stand-in for the sign-in plug-in's PlayGamesPlatform: the Social platform over the project's own client factory; no sign-in service exists here.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform sInstance;

		readonly IPlayGamesClient mClient;
		readonly PlayGamesLocalUser mLocalUser;

		PlayGamesPlatform(IPlayGamesClient client)
		{
			mClient = client;
			mLocalUser = new PlayGamesLocalUser(this);
		}

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (sInstance == null)
					sInstance = new PlayGamesPlatform(PlayGamesClientFactory.GetPlatformPlayGamesClient(PlayGamesClientConfiguration.DefaultConfiguration));
				return sInstance;
			}
		}

		// Creates the platform once, installs it as Social.Active and returns it.
		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser { get { return mLocalUser; } }

		internal void Authenticate(Action<bool> callback) { mClient.Authenticate(callback); }

		// Nobody is signed in, so reports are refused.
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Console.WriteLine("[play games] achievement " + achievementID + " refused: the player is not signed in");
			if (callback != null) callback(false);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Console.WriteLine("[play games] score " + score + " refused: the player is not signed in");
			if (callback != null) callback(false);
		}

		public void ShowLeaderboardUI(string leaderboardId)
		{
			Console.WriteLine("[play games] leaderboard " + leaderboardId + ": the player is not signed in");
		}
	}

	public class PlayGamesLocalUser : ILocalUser
	{
		readonly PlayGamesPlatform mPlatform;

		internal PlayGamesLocalUser(PlayGamesPlatform platform) { mPlatform = platform; }

		public void Authenticate(Action<bool> callback) { mPlatform.Authenticate(callback); }
	}
}
