// Starts the game at the menu and runs the input commands read from standard input, one a line.
using System;

public static class Program
{
	public static void Main()
	{
		GameHost host = new GameHost(Console.Out);
		string line;
		while(!host.hasQuit && (line = Console.ReadLine()) != null)
		{
			host.Run(line);
		}
	}
}
