using System;

/// <summary>Starts the game and reads the player's commands from standard input, one a line.</summary>
public static class Program
{
	public static void Main()
	{
		Host.Start();
		Console.Write(Host.Screen());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			Host.Do(line);
			Console.Write(Host.Screen());
		}
	}
}
