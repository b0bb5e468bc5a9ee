// Starts the game: builds the level, then plays it from commands typed one a line.
using System;

public static class Program
{
	public static void Main(string[] args)
	{
		Level.Load(args.Length > 0 ? int.Parse(args[0]) : (int?)null);
		Console.WriteLine(Play.Commands);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			Console.WriteLine(Play.Run(line));
		}
	}
}
