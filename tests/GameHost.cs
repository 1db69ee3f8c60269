// Test helper: a fresh launch of the game for each test: the game server stand-in on a free loopback
// port, a new PlayerPrefs folder (a new device), and the scene built as the example builds it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameHost : IDisposable
{
	public readonly Server Server;
	public readonly string PrefsDir;
	public readonly List<Exception> Exceptions = new List<Exception>();

	public GameHost(string prefsDir = null, int? serverApiVersion = null)
	{
		ResetStatics();
		PrefsDir = prefsDir ?? Directory.CreateTempSubdirectory("prefs").FullName;
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_DIR", PrefsDir);
		Engine.OnException += Exceptions.Add;
		Server = new Server(serverApiVersion ?? _.apiVersion);
		Server.Start(0);
		GameScene.Build(Server.Url);
	}

	/// <summary>A new app launch: every static of the game and the stand-ins back to its value at the first launch.</summary>
	static Dictionary<FieldInfo, object> initial;
	static void ResetStatics()
	{
		Engine.Reset();
		if (initial == null) {
			initial = new Dictionary<FieldInfo, object>();
			foreach (var asm in new[] { typeof(_).Assembly, typeof(Engine).Assembly })
				foreach (var t in asm.GetTypes().Where(t => !t.IsGenericTypeDefinition))
					foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
						initial[f] = Copy(f.GetValue(null), new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
		}
		foreach (var kv in initial) kv.Key.SetValue(null, Copy(kv.Value, new Dictionary<object, object>(ReferenceEqualityComparer.Instance)));
	}

	/// <summary>A deep copy of plain data; engine objects, types and delegates are shared.</summary>
	static object Copy(object o, Dictionary<object, object> done)
	{
		if (o == null || o is string || o is Type || o is Delegate || o is MemberInfo || o is UnityEngine.Object || o.GetType().IsPrimitive || o.GetType().IsEnum) return o;
		if (done.TryGetValue(o, out var seen)) return seen;
		var t = o.GetType();
		if (o is Array a) {
			var arr = (Array)a.Clone();
			done[o] = arr;
			if (!t.GetElementType().IsPrimitive) for (int i = 0; i < arr.Length; i++) arr.SetValue(Copy(a.GetValue(i), done), i);
			return arr;
		}
		var c = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		done[o] = c;
		for (var b = t; b != null; b = b.BaseType)
			foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				f.SetValue(c, Copy(f.GetValue(o), done));
		return c;
	}

	public bool RunUntil(Func<bool> condition, int maxFrames = 3000) { return Engine.RunUntil(condition, maxFrames); }
	public void Frames(int count) { for (int i = 0; i < count; i++) Engine.Frame(); }

	public GameObject Window(Func<WindowsCatalogue, WindowsCatalogue.Window> slot) { return _.windowManager.GetOpenedWindow(slot(_.WindowsCatalogue)); }
	public T WaitFor<T>(Func<WindowsCatalogue, WindowsCatalogue.Window> slot) where T : Component
	{
		Assert.True(RunUntil(() => Window(slot) != null), "window did not open; game exceptions: " + string.Join("\n", Exceptions));
		Frames(1); // on screen from its first frame (Start) on
		return Window(slot).GetComponent<T>();
	}

	/// <summary>A player's tap on the object.</summary>
	public void Tap(GameObject target) { Chui.Touch.Click(target); }
	public void Tap(Component target) { Tap(target.gameObject); }

	/// <summary>The params of every call of that method the game sent, oldest first.</summary>
	public List<List<object>> Calls(string method) { return Server.GetCalls().Where(c => c.method == method).Select(c => c.@params).ToList(); }
	public bool Sent(string method) { return Calls(method).Count > 0; }

	/// <summary>A new player taps Play on the welcome window and waits for the mini-game window.</summary>
	public MiniGameWindow PlayAsNewPlayer()
	{
		Tap(WaitFor<WelcomeWindow>(c => c.welcomeWindow).playButton);
		return WaitFor<MiniGameWindow>(c => c.miniGameWindow);
	}

	/// <summary>A player past the first-play tutorial (the server's new player, with `data` changed first) signs in with Play, or with Facebook, and reaches the mini-game window.</summary>
	public MiniGameWindow PlayPastTutorial(Action<JsonObject> data = null, bool facebook = false)
	{
		lock (Server.Sync) {
			Server.NewPlayer["tutorialFinished"] = true;
			data?.Invoke(Server.NewPlayer);
		}
		if (!facebook) return PlayAsNewPlayer();
		Tap(WaitFor<WelcomeWindow>(c => c.welcomeWindow).fbButton);
		return WaitFor<MiniGameWindow>(c => c.miniGameWindow);
	}

	/// <summary>
	/// The player watches the box fall, then taps out each card once it has landed and the tap hint shows;
	/// the tap after the last card ends the gift. Waits for the box to hide and the window to close.
	/// Gives each card as shown: rarity, amount, its badges, then what andAlso reads once the level bar has filled.
	/// </summary>
	public List<string> TapThroughGift(GiftWindow gift, Func<string> andAlso = null)
	{
		var shown = new List<string>();
		for (bool last = false; !last; ) {
			Assert.True(RunUntil(() => gift.tapToContinue.activeSelf), "no tap hint; game exceptions: " + string.Join("\n", Exceptions));
			if (andAlso != null) Frames(60); // the level bar fills
			var card = Engine.AllObjects.SelectMany(g => g.GetComponents<CardContainer>()).Single();
			var badges = gift.badges.Where(b => b.activeSelf).Select(b => b.GetComponent<BadgeItem>().badgeName.GetComponents<Chui.TextContent>().Single().text);
			shown.Add(string.Join(" ", new[] { gift.rarity.text, card.label.text }.Concat(badges).Append(andAlso?.Invoke()).Where(x => x != null)));
			last = gift.numberOfCards.text == "0";
			Tap(gift.touchCollider);
		}
		Assert.True(RunUntil(() => Window(c => c.giftWindow) == null));
		return shown;
	}

	public void Dispose()
	{
		Engine.OnException -= Exceptions.Add;
		Engine.Reset();
		Server.Stop();
	}
}
