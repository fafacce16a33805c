/*
 * Starts a Loopback HTTP server on a random port and points Game.AdsUrl and Game.StatsUrl at it,
 * then checks which paths the game requests and what lands in DataPath. Await interleaves engine
 * frames with 5 ms sleeps, up to 400 rounds, so the listener thread gets time to answer. Other
 * tests drive edit mode through "load Valley edit" and "save", and the ad cache through
 * gSys.ToAdCache and FromAdCache, fed by file URI WWW requests to hand-built images.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>The jobs that talk to the outside (ads, usage stats, against a server on 127.0.0.1) and mission authoring.</summary>
public class OutsideTests : MissionBase
{
	/// <summary>A small HTTP server on 127.0.0.1 that serves fixed paths and logs each request; it clears the URLs on dispose.</summary>
	sealed class Loopback : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
		public readonly List<string> Log = new List<string>();
		public readonly string Root;

		public Loopback()
		{
			// Next's upper bound is exclusive, so the port lies between 20000 and 59999.
			int port = new System.Random().Next(20000, 60000);
			Root = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(Root);
			listener.Start();
			new Thread(() =>
			{
				while (listener.IsListening)
				{
					try
					{
						HttpListenerContext c = listener.GetContext();
						// Locked because Requests reads the log from the test thread.
						lock (Log) Log.Add(c.Request.Url.PathAndQuery);
						byte[] body;
						// Files are matched on AbsolutePath, which has no query, while the log
						// keeps the full path and query.
						if (!Files.TryGetValue(c.Request.Url.AbsolutePath, out body)) { c.Response.StatusCode = 404; body = new byte[0]; }
						c.Response.OutputStream.Write(body, 0, body.Length);
						c.Response.Close();
					}
					catch (Exception) { }
				}
			}) { IsBackground = true }.Start();
		}

		public string[] Requests { get { lock (Log) return Log.ToArray(); } }

		public void Dispose()
		{
			listener.Stop();
			// Clears both URLs so later tests make no requests; without a stats URL no
			// BackgroundRequest object appears.
			Game.AdsUrl = Game.StatsUrl = "";
		}
	}

	/// <summary>A JPEG header of the given size, padded to length bytes.</summary>
	static byte[] Jpeg(int width, int height, int length = 2000)
	{
		byte[] d = new byte[length];
		// Height and width go in as two bytes each, high byte first.
		byte[] head = { 0xFF, 0xD8, 0xFF, 0xC0, 0, 17, 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 3 };
		head.CopyTo(d, 0);
		d[length - 2] = 0xFF; d[length - 1] = 0xD9;
		return d;
	}

	/// <summary>Runs frames until done, giving the network real time.</summary>
	static void Await(Func<bool> done)
	{
		for (int i = 0; i < 400 && !done(); i++)
		{
			Engine.Frame();
			Thread.Sleep(5);
		}
	}

	[Fact]
	public void AnAdImageIsFetchedShownCachedAndThenReadFromTheCache()
	{
		using (Loopback server = new Loopback())
		{
			server.Files["/ads/current.txt"] = System.Text.Encoding.UTF8.GetBytes("wsha_abcde.jpg");
			server.Files["/ads/wsha_abcde.jpg"] = Jpeg(400, 200);
			Game.AdsUrl = server.Root + "ads/current.txt";
			Game.StatsUrl = server.Root + "stats";
			// Fresh does not create DataPath, and the cache writes into it.
			Directory.CreateDirectory(DataPath);
			Play("load loader_m", "wait 3");
			wsSuperAd ad = UnityEngine.Object.FindObjectOfType<wsSuperAd>();
			Await(() => ad.displayTex);
			Assert.Equal(400, ad.displayTex.texture.width);
			// The cached file is named after the part following "wsha_".
			Assert.True(File.Exists(Path.Combine(DataPath, "abcde.jpg")));

			Tap(ad.displayTex);
			// Tapping the ad sends a stats request with t=a and the number of ActionName.AdImage.
			Await(() => server.Requests.Contains("/stats?t=a&g=vp3d&a=" + (int)ActionName.AdImage));

			Play("load loader_m", "wait 3");
			ad = UnityEngine.Object.FindObjectOfType<wsSuperAd>();
			Await(() => ad.displayTex);
			Assert.Equal(400, ad.displayTex.texture.width);
			Assert.Equal(2, server.Requests.Count(r => r == "/ads/current.txt"));
			// The second menu load asks for current.txt again but takes the image from the cache.
			Assert.Equal(1, server.Requests.Count(r => r == "/ads/wsha_abcde.jpg"));
		}
	}

	[Fact]
	public void AMissionStartIsLoggedWithCarLevelThemeAndStateOnlyWhenAStatsUrlIsGiven()
	{
		StartMission(1, 2);
		Assert.Null(GameObject.Find("BackgroundRequest"));

		using (Loopback server = new Loopback())
		{
			Game.StatsUrl = server.Root + "stats";
			StartMission(1, 2);
			Await(() => server.Requests.Length > 0);
			// c and l carry the car and mission numbers passed to StartMission.
			Assert.Equal(new[] { "/stats?t=l&g=vp3d&c=1&w=0&l=2&s=Start" }, server.Requests);
		}
	}

	[Fact]
	public void AMissionOpenedForEditingIsPackedAndSavedAsItWasRead()
	{
		string file = Path.Combine(DataPath, "Mission5.xml");
		Directory.CreateDirectory(DataPath);
		string original = ((TextAsset)Resources.Load("Missions/Car0/Mission5")).text;
		File.WriteAllText(file, original);
		Play("load Valley edit " + file, "wait 3");
		Assert.True(UnityEngine.Object.FindObjectOfType<GamePlayControl>().EditMode);
		Play("save");
		// The saved file must equal the original text exactly.
		Assert.Equal(original, File.ReadAllText(file));
	}

	[Fact]
	public void AMissingFileToEditIsLeftToTheGameAndItsFailedSaveIsReported()
	{
		List<string> lines = new List<string>();
		Engine.Output = lines.Add;
		Play("load Valley edit " + Path.Combine(DataPath, "none.xml"), "wait 3", "save");
		// No file is bound, and the failed save is reported through Engine.Output.
		Assert.Null(UnityEngine.Object.FindObjectOfType<Mission>().File);
		Assert.Contains(lines, line => line.StartsWith("Exception: Unable to locate file"));
	}

	[Fact]
	public void AFileEditedWithoutZonesIsNotOverwrittenBySave()
	{
		string file = Path.Combine(DataPath, "empty.xml");
		Directory.CreateDirectory(DataPath);
		File.WriteAllText(file, "");
		Play("load Valley edit " + file, "wait 3", "save");
		// An empty file stays empty after save.
		Assert.Equal("", File.ReadAllText(file));
	}

	void Cache(string name, byte[] image)
	{
		string source = Path.Combine(DataPath, "source");
		Directory.CreateDirectory(source);
		File.WriteAllBytes(Path.Combine(source, name), image);
		// An absolute file URI makes WWW read the copy in the source folder.
		gSys.ToAdCache(new WWW(new Uri(Path.Combine(source, name)).AbsoluteUri));
	}

	[Fact]
	public void TheAdCacheKeepsOnlyFiveLetterImagesOfAFittingSize()
	{
		Directory.CreateDirectory(DataPath);
		Cache("wsha_abcdef.jpg", Jpeg(400, 200));
		Cache("ad_abcde.jpg", Jpeg(400, 200));
		Cache("wsha_small.jpg", Jpeg(100, 100));
		Cache("wsha_large.jpg", Jpeg(400, 200, 409600));
		// A six-letter name, a missing "wsha_" prefix, a 100×100 image and a 409600-byte file are
		// all turned away.
		Assert.Empty(Directory.GetFiles(DataPath, "*.jpg"));

		Cache("wsha_abcde.jpg", Jpeg(400, 200));
		Assert.Equal(400, gSys.FromAdCache("wsha_abcde.jpg").width);
		Cache("wsha_abcdf.jpg", Jpeg(300, 200));
		// Caching a second image leaves only that file, so a new entry replaces the old one.
		Assert.Equal(new[] { "abcdf.jpg" }, Directory.GetFiles(DataPath, "*.jpg").Select(Path.GetFileName));
		Assert.Equal(300, gSys.FromAdCache("wsha_abcdf.jpg").width);
		// A name no longer cached comes back 2 pixels wide instead of 400.
		Assert.Equal(2, gSys.FromAdCache("wsha_abcde.jpg").width);
	}
}
