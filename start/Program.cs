// The start: plays the Unity player's part. It registers the game's scenes, opens the bootstrap scene and
// runs the frame loop in real time. Each line on standard input names a KeyCode pressed for one frame;
// a number waits that many seconds. At the end of input, or on Application.Quit, it quits.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
	const float FRAME_TIME = 1f / 60f;

	static int Main()
	{
		ProjectScenes.Register();
		SceneManager.LoadScene(ProjectScenes.Bootstrap);

		BlockingCollection<string> lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			string line;
			while ((line = Console.In.ReadLine()) != null)
				lines.Add(line.Trim());
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		Stopwatch clock = Stopwatch.StartNew();
		double last = 0, waitUntil = 0;
		while (!Engine.QuitRequested)
		{
			double now = clock.Elapsed.TotalSeconds;
			if (now >= waitUntil && lines.TryTake(out string line))
			{
				if (float.TryParse(line, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
					waitUntil = now + seconds;
				else if (Enum.TryParse(line, true, out KeyCode key))
					UnityEngine.Input.PressKey(key);
				else if (line.Length > 0)
					UnityEngine.Debug.LogWarning($"Unknown key '{line}'");
			}
			else if (now >= waitUntil && lines.IsCompleted)
				Application.Quit();

			Engine.RunFrame((float)(now - last));
			last = now;
			Thread.Sleep(TimeSpan.FromSeconds(Math.Max(0, FRAME_TIME - (clock.Elapsed.TotalSeconds - now))));
		}
		return 0;
	}
}
