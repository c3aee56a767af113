// The start: plays Unity's part. It builds the scenes, runs the frames and reads typed commands from stdin.
using System;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Scenes.Register();
			var shell = new Shell();
			shell.Start(args.Length > 0 ? args[0] : "Boot");
			for (string line; (line = Console.ReadLine()) != null;)
			{
				if (Console.IsInputRedirected) Console.WriteLine("> " + line);
				if (!shell.Execute(line)) break;
			}
			return 0;
		}
	}
}
