// Does the engine's part for running the game on the stand-ins: the player's input, one command a
// line on standard input (wait, click, touch, release, tilt, background, foreground, show).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
	static readonly Dictionary<string, Vector2> fingers = new Dictionary<string, Vector2>();

	public static void Main()
	{
		Start();
		string line;
		while ((line = Console.ReadLine()) != null) Do(line);
	}

	// Registers the scenes, makes the assets once (they survive EngineHost.Reset) and loads the splash screen.
	public static void Start()
	{
		fingers.Clear();
		Scenes.Register();
		if (Assets.PlayerCars == null) EngineHost.Build(Assets.Load);
		EngineHost.Start("Splash");
	}

	public static void Do(string line)
	{
		string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0 || a[0].StartsWith("#")) return;
		EngineHost.Print("> " + line.Trim());
		float[] n = new float[4];
		for (int i = 1; i < a.Length && i < 4; i++)
			if (!float.TryParse(a[i], NumberStyles.Float, CultureInfo.InvariantCulture, out n[i]) && (i > 1 || a[0] == "wait" || a[0] == "tilt")) { EngineHost.Print("? not a number: " + a[i]); return; }
		if (a.Length < 2 && Array.IndexOf(new[] { "wait", "tilt", "click", "touch", "release" }, a[0]) >= 0) { EngineHost.Print("? missing argument"); return; }
		try
		{
			switch (a[0])
			{
				case "wait": EngineHost.Run(n[1]); return;
				case "tilt": Input.acceleration = new Vector3(n[1], 0, 0); return;
				case "background": EngineHost.SendApplicationPause(true); return;
				case "foreground": EngineHost.SendApplicationPause(false); return;
				case "show": Show(); return;
				case "click":
				case "touch":
					GameObject go = Find(a[1]);
					if (go == null) { EngineHost.Print("? no active object " + a[1]); return; }
					if (a[0] == "click") { go.SendMessage("OnClick"); return; }
					// The finger's screen position: the object's position seen by the UI camera, plus DX, DY.
					GameObject ui = GameObject.Find("UI Root/CameraForUI");
					Camera cam = ui != null ? ui.GetComponent<Camera>() : Camera.main;
					Vector3 v = cam.WorldToViewportPoint(go.transform.position);
					fingers[a[1]] = new Vector2(v.x * Screen.width + n[2], v.y * Screen.height + n[3]);
					break;
				case "release":
					if (!fingers.Remove(a[1])) { EngineHost.Print("? no finger on " + a[1]); return; }
					break;
				default: EngineHost.Print("? unknown command " + a[0]); return;
			}
			Input.SetTouches(fingers.Values.ToArray());
		}
		catch (Exception e) { EngineHost.Report(e); }
	}

	// Every active object in creation order, with its path from its root.
	static IEnumerable<KeyValuePair<string, GameObject>> Active()
	{
		Stack<KeyValuePair<string, GameObject>> todo = new Stack<KeyValuePair<string, GameObject>>();
		foreach (GameObject r in EngineHost.Roots().Reverse()) todo.Push(new KeyValuePair<string, GameObject>(r.name, r));
		while (todo.Count > 0)
		{
			var p = todo.Pop();
			if (!p.Value.activeInHierarchy) continue;
			yield return p;
			Transform t = p.Value.transform;
			for (int i = t.childCount - 1; i >= 0; i--) todo.Push(new KeyValuePair<string, GameObject>(p.Key + "/" + t.GetChild(i).name, t.GetChild(i).gameObject));
		}
	}

	// The last active object (the one drawn on top) named NAME or whose path ends with it.
	static GameObject Find(string name)
	{
		return Active().LastOrDefault(p => p.Key == name || p.Key.EndsWith("/" + name)).Value;
	}

	static void Show()
	{
		EngineHost.Print("scene " + EngineHost.SceneName);
		List<string> buttons = new List<string>(), touches = new List<string>();
		foreach (var p in Active())
		{
			string path = p.Key.Replace("UI Root/CameraForUI/", "");
			GameObject g = p.Value;
			UILabel l = g.GetComponent<UILabel>();
			UISprite s = g.GetComponent<UISprite>();
			UI2DSprite d = g.GetComponent<UI2DSprite>();
			if (l != null) EngineHost.Print("  " + path + " = " + l.text.Replace("\n", "\\n"));
			if (s != null || d != null) EngineHost.Print("  " + path + " fill " + (s != null ? s.fillAmount : d.fillAmount).ToString("0.00", CultureInfo.InvariantCulture));
			if (g.GetComponent<UIEventListener>() != null || g.GetComponent<Splash>() != null) buttons.Add(g.name);
			if (g.GetComponent<TouchButton>() != null || g.GetComponent<TouchWheel>() != null) touches.Add(g.name);
		}
		EngineHost.Print("  buttons: " + string.Join(" ", buttons) + (touches.Count > 0 ? "; touch: " + string.Join(" ", touches) : ""));
	}
}
