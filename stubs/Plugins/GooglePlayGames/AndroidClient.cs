// Stand-in for the sign-in plug-in's AndroidClient: the platform part NativeClient is built with; nothing of it is called.
namespace GooglePlayGames.Android
{
	public class AndroidClient
	{
	}
}
