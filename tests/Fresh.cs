using System;
using System.IO;
using MissionFormat;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on a fresh engine with an empty data folder of its own.</summary>
public abstract class Fresh : IDisposable
{
	/// <summary>
	/// A new folder for each test, so stored preferences never carry from one test to another.
	/// </summary>
	protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "vp-tests-" + Guid.NewGuid().ToString("N"));

	protected Fresh()
	{
		// PlayerPrefs rereads its file whenever this path changes, so each test starts with an
		// empty store.
		Application.persistentDataPath = DataPath;
		Engine.Reset();
		Engine.Output = line => { };
	}

	/// <summary>Runs start program commands (wait, tap, ...).</summary>
	protected static void Play(params string[] commands)
	{
		foreach (string command in commands)
			Program.Run(command);
	}

	/// <summary>Taps the middle of a GUITexture.</summary>
	protected static void Tap(GUITexture area)
	{
		Rect r = area.GetScreenRect();
		// Invariant formatting keeps the decimal point a dot, which the tap command expects.
		Play(FormattableString.Invariant($"tap {r.center.x} {r.center.y}"), "wait 0.2");
	}

	/// <summary>The info block of a mission file.</summary>
	protected static InfoBlock Info(int car, int mission)
	{
		Mission m = new GameObject("reader").AddComponent<Mission>();
		m.ReadFromFile(((TextAsset)Resources.Load("Missions/Car" + car + "/Mission" + mission)).text);
		UnityEngine.Object.DestroyImmediate(m.gameObject);
		return m.Info;
	}

	public void Dispose()
	{
		Engine.Reset();
		if (Directory.Exists(DataPath))
			Directory.Delete(DataPath, true);
	}
}
