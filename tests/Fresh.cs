using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on a fresh engine with an empty data folder of its own.</summary>
public abstract class Fresh : IDisposable
{
	protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "vp-tests-" + Guid.NewGuid().ToString("N"));

	protected Fresh()
	{
		Application.persistentDataPath = DataPath;
		Engine.Reset();
		Engine.Output = line => { };
	}

	public void Dispose()
	{
		Engine.Reset();
		if (Directory.Exists(DataPath))
			Directory.Delete(DataPath, true);
	}
}
