// The start: builds the scenes, loads "splash" and plays the game on commands read from standard
// input, one a line, until the input ends. The screen size is the first argument (1280x720).
using System;

public static class Program
{
	public static void Main (string[] args)
	{
		string[] size = (args.Length > 0 ? args[0] : "1280x720").Split ('x');
		Host.Start (int.Parse (size[0]), int.Parse (size[1]));
		string line;
		while ((line = Console.ReadLine ()) != null) Host.Execute (line);
	}
}
