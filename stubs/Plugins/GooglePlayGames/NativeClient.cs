// Stand-in for the sign-in plug-in's NativeClient (the device client): no sign-in service exists here, so sign-in always fails.
using System;
using GooglePlayGames.Android;
using GooglePlayGames.BasicApi;
using GooglePlayGames.OurUtils;

namespace GooglePlayGames.Native
{
	public class NativeClient : IPlayGamesClient
	{
		public NativeClient(PlayGamesClientConfiguration configuration, AndroidClient clientImpl) { }

		public void Authenticate(Action<bool> callback)
		{
			Logger.d("NativeClient: no sign-in service, not signed in.");
			Console.WriteLine("[play games] sign-in refused: no sign-in service");
			if (callback != null) callback(false);
		}
	}
}
