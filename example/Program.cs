using System;

// The start: one command a line from standard input, one state line printed after each.
public static class Program
{
	public static void Main()
	{
		var scene = new ExampleScene();
		// The first frames, as the scene loads: the floor grows to its full radius.
		scene.Frames(10);
		string line;
		while((line = Console.ReadLine()) != null)
		{
			Console.WriteLine(scene.Run(line));
		}
	}
}
