// Stand-in for the ad service (UnityEngine.Advertisements): an ad is always ready, and showing one prints a line.
using System;

namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		public static bool IsReady() { return true; }

		public static void Show() { Console.WriteLine("[ads] an ad was shown"); }
	}
}
