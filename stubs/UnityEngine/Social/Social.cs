// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms: a relay to the platform installed as Social.Active.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ReportScore(long score, string board, Action<bool> callback);
	}
}

namespace UnityEngine
{
	// Calls go to the active platform; with none installed, callbacks answer false.
	public static class Social
	{
		public static ISocialPlatform Active { get; set; }

		public static ILocalUser localUser { get { return Active != null ? Active.localUser : null; } }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (Active != null) Active.ReportProgress(achievementID, progress, callback);
			else if (callback != null) callback(false);
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (Active != null) Active.ReportScore(score, board, callback);
			else if (callback != null) callback(false);
		}
	}
}
