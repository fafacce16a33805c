// The world's effects beside a mission (level of detail, toning, border, sky, reverb, litter) and the scene of the
// test rigs, which `load rigs` opens.
using UnityEngine;

public static partial class Game
{
	/// <summary>
	/// A square area: size sets both sides, so size 50 gives 50 x 50 at (x, z).
	/// </summary>
	static wsLodControl.RootData.AreaData Area(LodStages stage, float x, float z, float size)
	{
		return new wsLodControl.RootData.AreaData { AssociatedStage = stage, Origine = new Vector2(x, z), Size = new Vector2(size, size) };
	}

	/// <summary>
	/// Meshes come from Meshes/NAME_near, _medium, _far and, only when asked, _farest.
	/// </summary>
	static wsLodMesh LodMesh(string name, Vector3 at, bool withFarest)
	{
		GameObject go = new GameObject(name);
		go.transform.position = at;
		wsLodMesh lod = go.AddComponent<wsLodMesh>();
		lod.Near = Resources.Load<Mesh>("Meshes/" + name + "_near");
		lod.Medium = Resources.Load<Mesh>("Meshes/" + name + "_medium");
		lod.Far = Resources.Load<Mesh>("Meshes/" + name + "_far");
		if (withFarest)
			lod.Farest = Resources.Load<Mesh>("Meshes/" + name + "_farest");
		return lod;
	}

	static void WorldEffects(Transform cam)
	{
		// houses east of the missions by rectangular areas, a tree cluster west of them by round ones (culled beyond)
		wsLodControl houses = new GameObject("lod_houses").AddComponent<wsLodControl>();
		houses.Cluster = new[] { LodMesh("houses_a", new Vector3(35f, 0f, -10f), true), LodMesh("houses_b", new Vector3(40f, 0f, 10f), true) };
		// Three squares from one origin, of side 50, 100 and 180, one per stage.
		houses.Root.Areas = new[] { Area(LodStages.Near, 37f, 0f, 50f), Area(LodStages.Medium, 37f, 0f, 100f), Area(LodStages.Far, 37f, 0f, 180f) };
		wsLodControl trees = new GameObject("lod_trees").AddComponent<wsLodControl>();
		trees.Cluster = new[] { LodMesh("trees", new Vector3(-45f, 0f, -40f), false) };
		// The trees use round areas from one origin, sizes 30, 60 and 90.
		trees.Root.Rectangular = false;
		trees.Root.Areas = new[] { Area(LodStages.Near, -45f, -40f, 30f), Area(LodStages.Medium, -45f, -40f, 60f), Area(LodStages.Far, -45f, -40f, 90f) };

		// toning: the screen mesh in front of the camera, a shaded area over the first zone and a bright one on the square
		sToneControl tone = new GameObject("sTone").AddComponent<sToneControl>();
		tone.myMesh = Child("sTone_screen", cam, Vector3.forward).transform;
		// The screen mesh is loaded but not drawn.
		Mesh(tone.myMesh.gameObject, "sTone_screen").enabled = false;
		tone.cNormal = new Color(0.5f, 0.5f, 0.5f, 0f);
		tone.cBright = new Color(0.6f, 0.6f, 0.5f, 0.2f);
		tone.cHalfTone = new Color(0.3f, 0.35f, 0.4f, 0.2f);
		tone.cDark = new Color(0.1f, 0.1f, 0.2f, 0.4f);
		tone.toneShader = Resources.Load<Material>("Materials/sTone");
		tone.toneMask = Resources.Load<Texture>("Textures/sTone_mask");
		// A dark area of size 12 at z -35 and a bright one of size 20 at z 10.
		foreach (var area in new[] { new { State = sToneControl.States.Dark, At = new Vector3(0f, 0f, -35f), Size = 12f }, new { State = sToneControl.States.Bright, At = new Vector3(0f, 0f, 10f), Size = 20f } })
		{
			sToneArea zone = Child("sToneArea_" + area.State, null, area.At).AddComponent<sToneArea>();
			zone.ZoneState = area.State;
			zone.Dimension = new Vector2(area.Size, area.Size);
		}

		Mesh(new GameObject("border"), "border").gameObject.AddComponent<BorderControl>();
		cam.gameObject.AddComponent<Environment>().Dome = Mesh(new GameObject("sky_dome"), "sky_dome").transform;
		cam.gameObject.AddComponent<ReverbArea>();

		// litter on the way out of the start
		new GameObject("litter").AddComponent<SuperGarbageBase>();
		int n = 0;
		foreach (Vector3 at in new[] { new Vector3(0.5f, 0.05f, -48f), new Vector3(-0.6f, 0.05f, -44f), new Vector3(0.2f, 0.05f, -40.5f) })
		{
			GameObject piece = Child("litter_" + n, null, at);
			// Layer 2 is Ignore Raycast, whose collisions with layers 0, 9 and 10 Game.Register
			// turns off.
			piece.layer = 2; // stirred by the cars' motion, never hit by them
			Mesh(piece, "litter");
			Box(piece, Vector3.zero, new Vector3(0.2f, 0.02f, 0.3f));
			// n++ % 2 alternates the types 0, 1, 0, while n also numbers the pieces litter_0 to
			// litter_2.
			piece.AddComponent<SuperGarbageElement>().Type = (SuperGarbageElement.SuperGarbageTypes)(n++ % 2);
		}
	}

	// the test rigs: the rank-time calculator, an exhaust on a body driven to its speed, and a skid emitter
	static void Rigs()
	{
		GameObject ground = new GameObject("ground");
		// Layer 8 is named Road in Register.
		ground.layer = 8;
		// Centred at y -0.5 with height 1, so its top is at y 0.
		Box(ground, new Vector3(0f, -0.5f, 0f), new Vector3(400f, 1f, 400f));
		new GameObject("cam").AddComponent<Camera>().gameObject.AddComponent<AudioListener>();
		new GameObject("testMisc").AddComponent<TestMisc>();

		// At y 0.5 the 1-high box rests on the ground's top.
		GameObject body = Child("testExhaust", null, new Vector3(0f, 0.5f, 0f));
		Box(body, Vector3.zero, new Vector3(1.8f, 1f, 4f));
		body.AddComponent<Rigidbody>().mass = 1000f;
		TestExhaust exhaust = body.AddComponent<TestExhaust>();
		exhaust.ExhaustFx = new[] { Child("exhaustFx", body.transform, new Vector3(0.5f, -0.2f, -2f)).AddComponent<ParticleSystem>() };
		exhaust.SimulateKmh = 30;
		exhaust.SpeedGrow = 2f;

		TempSkidControl skid = new GameObject("skid").AddComponent<TempSkidControl>();
		skid.mySys = Child("skidFx", skid.transform, Vector3.zero).AddComponent<ParticleSystem>();
	}
}
