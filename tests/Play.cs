// Plays the example's scenes for the tests: a fresh engine, the example's scenes and assets, the
// player's input lines, and what the stand-ins printed.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play
{
	protected readonly List<string> Printed = new List<string>();

	protected Play()
	{
		EngineHost.Reset();
		Random.InitState(1);
		EngineHost.Output = Printed.Add;
		Program.Start();
	}

	// Input lines as the example reads them; a script's exception fails the test.
	protected void Do(params string[] lines)
	{
		foreach (string line in lines) Program.Do(line);
		Assert.DoesNotContain(Printed, l => l.StartsWith("[exception]"));
	}

	// Loads a scene at once, as Loading would.
	protected void Scene(string name)
	{
		EngineHost.Start(name);
		EngineHost.Frame();
	}

	protected static GameManager Manager { get { return GameManager.Instance(); } }
	protected static GameObject Find(string path) { return GameObject.Find(path); }
	protected static T One<T>() where T : Object { return Object.FindObjectOfType<T>(); }
	protected static string Text(string path) { return Find(path).GetComponent<UILabel>().text; }
}
