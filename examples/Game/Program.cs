// The game example: the host's part of the Unity player. It loads the Preloader scene (which loads "Game"), then reads
// one command a line from stdin and prints what it shows. Prefs live under $STANDIN_PERSISTENT_DATA_PATH.
using System;

namespace GameExample
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Console.Write(SceneBuilder.Start());
			Console.WriteLine(Commands.Usage);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				if (line.Trim().Length == 0) continue;
				Console.WriteLine("> " + line.Trim());
				Console.Write(Commands.Run(line));
			}
			return 0;
		}
	}
}
