// The start program: `dotnet run --project example -- game` starts scene 0, `-- editor` the level
// editor; then one command a line from standard input (see Commands) until the input ends or the
// game quits.
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string mode = args.Length > 0 ? args[0] : "game";
		if (mode != "game" && mode != "editor")
		{
			Console.Error.WriteLine("usage: dotnet run --project example -- game|editor");
			return 1;
		}

		Commands.Start(mode);

		string line;
		while (!Host.s_quitRequested && (line = Console.ReadLine()) != null)
			Commands.Run(line);

		return 0;
	}
}
