// Stand-in for the Facebook plug-in: init prints a line.
using System;

public static class FacebookCombo
{
	public static void init () { Console.WriteLine ("[facebook] init"); }
}
