// The start: the console program that does Unity's part (scene, frame loop) and reads typed input lines.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace ProgrammingBlockHost
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string size = args.Length > 1 && args[0] == "--size" ? args[1] : Environment.GetEnvironmentVariable("PB_SCREEN");
			if (!string.IsNullOrEmpty(size))
			{
				string[] wh = size.ToLowerInvariant().Split('x');
				if (wh.Length != 2 || !int.TryParse(wh[0], out int w) || !int.TryParse(wh[1], out int h) || w <= 0 || h <= 0)
				{
					Console.Error.WriteLine("usage: host [--size WIDTHxHEIGHT]   (or PB_SCREEN=WIDTHxHEIGHT)");
					return 2;
				}
				Screen.SetResolution(w, h, false);
			}
			try { SceneBuilder.Build(); }
			catch (Exception e) { Console.WriteLine("exception: " + e); }
			// A second of frames, so that the first typed click comes long after start as it would with a person.
			Write(HostConsole.RunFrames(60));

			if (Console.IsInputRedirected)
			{
				string line;
				while (!HostConsole.ShouldQuit && (line = Console.ReadLine()) != null)
					Write(HostConsole.Execute(line));
				return 0;
			}

			// Interactive: frames keep running at 60 per second while the reader thread waits for lines.
			BlockingCollection<string> lines = new BlockingCollection<string>();
			Thread reader = new Thread(() =>
			{
				string l;
				while ((l = Console.ReadLine()) != null) lines.Add(l);
				lines.CompleteAdding();
			}) { IsBackground = true };
			reader.Start();
			Console.WriteLine(HostConsole.Help);
			while (!HostConsole.ShouldQuit && !lines.IsCompleted)
			{
				if (lines.TryTake(out string line, (int)(HostConsole.FrameTime * 1000)))
					Write(HostConsole.Execute(line));
				else
					Write(HostConsole.RunFrames(1));
			}
			return 0;
		}

		static void Write(string s)
		{
			if (s.Length > 0) Console.Write(s);
			Console.Out.Flush();
		}
	}
}
