// The start: builds the game's scene against a backend and runs the frame loop, as Unity would.
// Usage: Example [backend-url]   (or GAME_BACKEND_URL; default http://127.0.0.1:8080)
// While it runs, each line on standard input is what the player does (README, "How to play"):
//   NAME [N]                taps the N-th (default the first) object of that name that a finger reaches
//   :drag NAME [N] DX DY    drags that object by DX, DY (world units; a list moves 100 of its own per unit)
//   "TEXT                   types TEXT into the field that has the keyboard, and submits it
//   :pause  :resume         the app goes to the background, comes back
//   :push [TYPE [MESSAGE]]  the player opens a push notification from the system tray
//   an empty line           shows the screen again
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Chui;
using UnityEngine;

public static class Program
{
	/// <summary>The text field the player tapped last: its keyboard is up until a typed line submits it.</summary>
	static PetKeyboardInput typing;
	/// <summary>Each tutorial hand and what it points at (the screen draws the hand over it).</summary>
	static readonly FieldInfo handTargets = typeof(TutorialGui).GetField("handTargets", BindingFlags.NonPublic | BindingFlags.Instance);
	/// <summary>The pet tutorials, whose hand is an object of its own (handInstance), and the field naming what it points at.</summary>
	static readonly (Type tutorial, string target)[] loneHands = { (typeof(NewPetTutorial), "shopButton"), (typeof(UnlockPetTutorial), "unlockButton") };

	public static void Main(string[] args)
	{
		string url = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_BACKEND_URL") ?? "http://127.0.0.1:8080";
		var lines = new ConcurrentQueue<string>();
		new Thread(() => { string line; while ((line = Console.ReadLine()) != null) lines.Enqueue(line.Trim()); }) { IsBackground = true }.Start();

		GameScene.Build(url);
		var shown = new List<string>();
		string screen = "";
		int settle = 0;
		while (true) {
			while (lines.TryDequeue(out var line)) {
				// What the player does runs in the frame, where Unity logs what it throws and goes on.
				try { Do(line); } catch (Exception e) { Debug.LogException(e); }
			}
			Engine.Frame(1f / 30f);
			// No screen here: print it once the open windows, the gift cards or the tutorial's hands have changed and then
			// stayed for a third of a second; a window that closes sooner (a quick download's progress popup) is printed as it
			// was last.
			var open = Windows().SelectMany(g => Cards(g).Prepend(g)).Select(g => g.name + RuntimeHelpers.GetHashCode(g)).Concat(Windows().SelectMany(Hands).Select(h => h.name)).ToList();
			if (!open.SequenceEqual(shown)) {
				if (settle > 0 && shown.Except(open).Any()) Console.Write(screen);
				shown = open;
				settle = 10;
			}
			if (settle > 0) screen = Screen();
			if (settle > 0 && --settle == 0) Console.Write(screen);
			Thread.Sleep(33);
		}
	}

	static void Do(string line)
	{
		if (line == "") Console.Write(Screen());
		else if (line == ":pause" || line == ":resume") Engine.ApplicationPause(line == ":pause");
		else if (line == ":push" || line.StartsWith(":push ")) {
			var words = line.Split(' ', 3);
			OneSignal.DeliverNotification(words.Length > 2 ? words[2] : "", words.Length > 1 ? new Dictionary<string, object> { { "type", words[1] } } : null, false);
		}
		else if (line.StartsWith(":drag ")) Drag(line.Substring(6));
		else if (line.StartsWith("\"")) Type(line.Substring(1));
		else Tap(line);
	}

	/// <summary>The N-th reachable object of that name ("NAME [N]") in screen order, or null.</summary>
	static GameObject Find(string line)
	{
		int space = line.LastIndexOf(' '), n = 1;
		string name = space > 0 && int.TryParse(line.Substring(space + 1), out n) ? line.Substring(0, space) : line;
		if (name == line) n = 1;
		var target = Reachable().Where(g => g.name == name).ElementAtOrDefault(n - 1);
		if (target == null) Console.WriteLine("nothing to tap named " + line);
		return target;
	}

	/// <summary>Taps the object, as a finger on the screen would.</summary>
	static void Tap(string line)
	{
		var target = Find(line);
		if (target == null) return;
		typing = target.GetComponents<PetKeyboardInput>().FirstOrDefault() ?? typing;
		Touch.Click(target);
	}

	/// <summary>A finger drags the object slowly over a third of a second, and holds still before letting go.</summary>
	static void Drag(string line)
	{
		var words = line.Split(' ');
		var target = Find(string.Join(" ", words.SkipLast(2)));
		if (target == null) return;
		var by = new Vector3(float.Parse(words[^2], CultureInfo.InvariantCulture), float.Parse(words[^1], CultureInfo.InvariantCulture), 0);
		var at = target.transform.position;
		Touch.Begin(target, at);
		for (int i = 1; i <= 10; i++) { Touch.Move(null, at + by * (i / 10f)); Engine.Frame(1f / 30f); }
		for (int i = 0; i < 10; i++) Engine.Frame(1f / 30f);
		Touch.End(null, at + by);
	}

	/// <summary>The text goes into the open keyboard's field, then the keyboard's done key submits it.</summary>
	static void Type(string text)
	{
		var keyboard = Windows().Where(InFront).SelectMany(Visible).SelectMany(g => g.GetComponents<KeyboardInput>()).FirstOrDefault(k => k.IsOpen);
		if (keyboard != null) {
			keyboard.text = text;
			keyboard.Submit();
		} else if (typing != null && typing.gameObject.activeInHierarchy) {
			typing.Text = text;
			typing.Submit();
			typing = null;
		} else Console.WriteLine("no keyboard is open: tap a text field first");
	}

	/// <summary>Each open window, back to front, with its visible texts and what a finger reaches in it (numbered where names repeat).</summary>
	static string Screen()
	{
		var reachable = Reachable();
		Func<GameObject, string> label = g => {
			var same = reachable.Where(o => o.name == g.name).ToList();
			return same.Count > 1 ? g.name + " " + (same.IndexOf(g) + 1) : g.name;
		};
		var screen = new StringBuilder().AppendLine("[screen]");
		foreach (var window in Windows()) {
			var parts = ScreenOrder(Parts(window)).ToList();
			// A text shows while its renderer is on.
			var texts = parts.Where(g => g.GetComponents<Renderer>().All(r => r.enabled)).SelectMany(g => g.GetComponents<TextContent>()).Select(t => (t.text ?? "").Replace('\n', ' ').Trim()).Where(t => t != "");
			var taps = parts.Where(reachable.Contains).Select(label);
			// A tutorial hand is drawn over what it points at: named by what a tap reaches there (in it, else the part holding it).
			var hands = Hands(window).Select(target => {
				var at = Visible(target).FirstOrDefault(reachable.Contains);
				for (var t = target.transform.parent; at == null && t != null; t = t.parent) if (reachable.Contains(t.gameObject)) at = t.gameObject;
				return at != null ? label(at) : target.name;
			});
			screen.AppendLine("  " + window.name + (InFront(window) ? "" : " (behind the blende)"));
			if (texts.Any()) screen.AppendLine("    text: " + string.Join(" | ", texts));
			if (taps.Any()) screen.AppendLine("    tap:  " + string.Join(", ", taps));
			if (hands.Any()) screen.AppendLine("    hand: " + string.Join(", ", hands));
		}
		return screen.ToString();
	}

	/// <summary>What the tutorial hands shown in the window point at: its TutorialGui's, then its pet tutorials'.</summary>
	static IEnumerable<GameObject> Hands(GameObject window)
	{
		var parts = Parts(window).ToList();
		var lone = loneHands.SelectMany(h => parts.SelectMany(g => g.GetComponents(h.tutorial)).Select(t => (
			hand: (GameObject)h.tutorial.GetField("handInstance", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(t),
			target: (GameObject)h.tutorial.GetField(h.target).GetValue(t))));
		return parts.SelectMany(g => g.GetComponents<TutorialGui>())
			.SelectMany(t => ((Dictionary<GameObject, GameObject>)handTargets.GetValue(t)).Where(p => p.Key != null && p.Key.activeInHierarchy && p.Value != null).Select(p => p.Value))
			.Concat(lone.Where(p => p.hand != null && p.hand.activeInHierarchy && p.target != null).Select(p => p.target));
	}

	/// <summary>The window's visible parts and, in the gift window, the cards out of the gift box (made at the scene root).</summary>
	static IEnumerable<GameObject> Parts(GameObject window)
	{
		return Visible(window).Concat(Cards(window).SelectMany(Visible));
	}

	static IEnumerable<GameObject> Cards(GameObject window)
	{
		return window.GetComponents<GiftWindow>().Any() ? Engine.AllObjects.Where(g => g.transform.parent == null && g.GetComponents<CardContainer>().Any()) : Enumerable.Empty<GameObject>();
	}

	static List<GameObject> Windows()
	{
		return _.windowManager.transform.Cast<Transform>().Select(t => t.gameObject)
			.Where(g => g.activeSelf && GameScene.IsWindow(g.name)).OrderByDescending(g => g.transform.localPosition.z).ToList();
	}

	/// <summary>A finger reaches a window unless the window manager's blende (the dark layer behind the front window) lies in front of it.</summary>
	static bool InFront(GameObject window)
	{
		var blende = _.windowManager.transform.Find("Blende");
		return blende == null || window.transform.localPosition.z < blende.localPosition.z;
	}

	/// <summary>
	/// What a tap can reach: objects with a touch handler or a button, in the windows in front, in screen order; while
	/// the tutorial's dark layer (the blende window's background) shows, only what lies in front of it (smaller z).
	/// </summary>
	static List<GameObject> Reachable()
	{
		var gui = _.windowManager.GetOpenedWindow(_.WindowsCatalogue.blende)?.GetComponents<TutorialGui>().FirstOrDefault();
		var dark = gui != null && gui.background != null && gui.background.activeInHierarchy ? gui.background.transform : null;
		return Windows().Where(InFront).SelectMany(w => ScreenOrder(Parts(w))).Where(g => dark == null || g.transform.position.z < dark.position.z).Where(g => {
			var h = g.GetComponents<EventHandlers>().FirstOrDefault();
			var collider = g.GetComponents<Collider>().FirstOrDefault();
			return (collider == null || collider.enabled) && (g.GetComponents<Button>().Length > 0
				|| h != null && h.onTouchBegan.Count + h.onPressed.Count + h.onTouchEnded.Count + h.onClicked.Count > 0);
		}).ToList();
	}

	static IEnumerable<GameObject> Visible(GameObject go)
	{
		return go.activeInHierarchy ? go.transform.Cast<Transform>().SelectMany(t => Visible(t.gameObject)).Prepend(go) : Enumerable.Empty<GameObject>();
	}

	/// <summary>Top to bottom, then left to right; objects at one place keep their order in the hierarchy.</summary>
	static IEnumerable<GameObject> ScreenOrder(IEnumerable<GameObject> objects)
	{
		return objects.OrderBy(g => -Mathf.Round(g.transform.position.y)).ThenBy(g => Mathf.Round(g.transform.position.x));
	}
}
