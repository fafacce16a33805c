/*
 * Starts a mission or the test rigs, moves the car or presses a key through the helpers of
 * MissionBase, then checks what the world's effects did: the meshes shown for the houses and
 * trees, how dark the car's material is, where the litter lies, whether the border renders, and
 * the times and rank that TestMisc works out.
 */
using UnityEngine;
using Xunit;

/// <summary>The world's effects beside a mission, and the test rigs.</summary>
public class EffectsTests : MissionBase
{
	/// <summary>
	/// The mesh's name shows which of the far or medium meshes the object is using.
	/// </summary>
	static string MeshOf(string name)
	{
		return GameObject.Find(name).GetComponent<MeshFilter>().sharedMesh.name;
	}

	[Fact]
	public void TheHousesComeNearerWhenTheCarCrossesTheAreaEdge()
	{
		StartMission(0, 0);
		Assert.Equal("houses_a_far", MeshOf("houses_a"));
		DriveTo(gpc.pTrans, -35f);
		Assert.Equal("houses_a_medium", MeshOf("houses_a"));
		Assert.Equal("trees_medium", MeshOf("trees"));
	}

	[Fact]
	public void ToningDarkensTheCarInsideAShadedAreaOnly()
	{
		gSys.Settings.sTone = true;
		gSys.Settings.Quality = QualityStage.High;
		StartMission(0, 0);
		sToneControl tone = Object.FindObjectOfType<sToneControl>();
		Material body = gpc.pInfo.CarMaterial;
		Play("wait 2");
		Assert.Equal(sToneControl.States.Normal, tone.CurrentActorState);
		Assert.Equal(1f, body.GetFloat("_Intensity"));

		DriveTo(gpc.pTrans, -35f);
		Play("wait 2");
		Assert.Equal(sToneControl.States.Dark, tone.CurrentActorState);
		// Compared to two decimal places, so a float that is nearly 0.65 still passes.
		Assert.Equal(0.65f, body.GetFloat("_Intensity"), 2);
	}

	[Fact]
	public void WithToningOffNothingIsToned()
	{
		gSys.Settings.sTone = false;
		System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();
		// Collects all engine output, so an exception logged while the mission starts fails the
		// test.
		Engine.Output = lines.Add;
		StartMission(0, 0);
		Assert.DoesNotContain(lines, line => line.Contains("Exception"));
		Assert.Null(Object.FindObjectOfType<sToneControl>());
		Assert.Null(GameObject.Find("sTone_screen"));
	}

	[Fact]
	public void APassingCarStirsTheLitter()
	{
		StartMission(0, 0);
		Vector3 before = GameObject.Find("litter_0").transform.position;
		DriveTo(gpc.pTrans, -35f);
		Assert.True(Vector3.Distance(before, GameObject.Find("litter_0").transform.position) > 1f);
	}

	[Fact]
	public void TheBorderShowsOnlyNearACornerOfTheWorld()
	{
		StartMission(0, 0);
		Renderer border = GameObject.Find("border").renderer;
		Assert.False(border.enabled);
		// Moves the car to a corner at once, without driving there, then waits for the border to
		// react.
		gpc.pTrans.position = new Vector3(40f, 0f, -85f);
		Play("wait 0.2");
		Assert.True(border.enabled);
	}

	[Fact]
	public void TestMiscWorksOutTheRankTimesOnAnyKey()
	{
		Play("load rigs", "wait 0.5");
		TestMisc misc = Object.FindObjectOfType<TestMisc>();
		// The expected times and rank below are the ones TestMisc gives for a simulated time of
		// 22, once Space is pressed.
		misc.SimulateTime = 22f;
		Play("key Space 0");
		Assert.Equal(19, misc.TimeBest);
		Assert.Equal(21, misc.TimeAverage);
		Assert.Equal(25, misc.TimeLeast);
		Assert.Equal(3.75f, misc.Rank, 3);
	}
}
