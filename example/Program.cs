// The start: builds the game's scene against a backend and runs the frame loop, as Unity would.
// Usage: Example [backend-url]   (or GAME_BACKEND_URL; default http://127.0.0.1:8080)
// While it runs, a line on standard input names an object in the front window to tap.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		string url = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_BACKEND_URL") ?? "http://127.0.0.1:8080";
		var taps = new ConcurrentQueue<string>();
		new Thread(() => { string line; while ((line = Console.ReadLine()) != null) taps.Enqueue(line.Trim()); }) { IsBackground = true }.Start();

		GameScene.Build(url);
		string shown = "";
		while (true) {
			while (taps.TryDequeue(out var name)) Tap(name);
			Engine.Frame(1f / 30f);
			// No screen here: say which windows are open whenever that changes.
			var open = string.Join(", ", _.windowManager.transform.Cast<Transform>().Select(t => t.gameObject)
				.Where(g => g.activeSelf && GameScene.IsWindow(g.name)).Select(g => g.name));
			if (open != shown) Console.WriteLine("[screen] " + (shown = open));
			Thread.Sleep(33);
		}
	}

	/// <summary>Taps the newest active object of that name, as a finger on the screen would.</summary>
	static void Tap(string name)
	{
		var target = Engine.AllObjects.LastOrDefault(g => g.name == name && g.activeInHierarchy);
		if (target == null) { Console.WriteLine("nothing to tap named " + name); return; }
		Chui.Touch.Click(target);
	}
}
