// Stand-in for the sign-in plug-in's DummyClient (the editor's client): sign-in always fails.
using System;
using GooglePlayGames.OurUtils;

namespace GooglePlayGames.BasicApi
{
	public class DummyClient : IPlayGamesClient
	{
		public void Authenticate(Action<bool> callback)
		{
			Logger.d("DummyClient: no sign-in service, not signed in.");
			if (callback != null) callback(false);
		}
	}
}
