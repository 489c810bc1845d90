// Stand-in for the sign-in plug-in's OurUtils.Logger: debug lines go to Debug.Log.
namespace GooglePlayGames.OurUtils
{
	public class Logger
	{
		public static void d(string msg) { UnityEngine.Debug.Log("[Play Games Plugin] DEBUG: " + msg); }
	}
}
