/*
 * Each test starts a mission through MissionBase, drives or times it to an end, then taps the menu
 * that appears and checks the next scene and what gReg stored. FinishStraightMission is the shared
 * route to a success: car 0, mission 0, driven to z = -35, then eight seconds for the success menu
 * to appear. After each restart the tests send the same "key I 0" that StartMission sends and look
 * up GamePlayControl again.
 */
using UnityEngine;
using Xunit;

/// <summary>The success, fail and pause menus as GamePlayControl opens them.</summary>
public class EndMenuTests : MissionBase
{
	void FinishStraightMission()
	{
		StartMission(0, 0);
		DriveTo(gpc.pTrans, -35f);
		Play("wait 8");
		Assert.NotNull(Object.FindObjectOfType<SuccessMenuControl>());
	}

	[Fact]
	public void ASuccessSavesABetterRecordAndKeepsABetterOne()
	{
		FinishStraightMission();
		msvgFormat first = gReg.ReadMission(gpc.mc.Info.SvHash, gpc.mc.Info.AvHash);
		Assert.Equal(gpc.rank, first.r);
		Assert.True(first.t > 0);

		// A rank-9 record of 3.5 s that the rerun cannot beat; the check below expects t to read
		// 350, which is 3.5 × 100.
		gReg.SaveMission(gpc.mc.Info.SvHash, 9, 3.5f);
		Tap(Object.FindObjectOfType<SuccessMenuControl>().buttonRestart.graphic);
		Play("wait 3", "key I 0", "wait 3");
		// The restart builds a new GamePlayControl, so the old reference would point at the
		// unloaded scene's object.
		gpc = Object.FindObjectOfType<GamePlayControl>();
		DriveTo(gpc.pTrans, -35f);
		Play("wait 8");
		Assert.NotNull(Object.FindObjectOfType<SuccessMenuControl>());
		Assert.Equal(350, gReg.ReadMission(gpc.mc.Info.SvHash, gpc.mc.Info.AvHash).t);
	}

	[Fact]
	public void TheAchievementIsSavedOnlyWhenTheTaskIsDone()
	{
		StartMission(1, 2);
		Assert.Equal(OptionalTask.TypeCollection.GetSpeed, gpc.optional.Type);
		// A top speed of 5 makes the GetSpeed task fail while the mission itself is still cleared;
		// the rerun allows 11 and completes it.
		DriveTo(gpc.pTrans, 25f, false, 5f);
		Play("wait 8");
		Assert.NotNull(Object.FindObjectOfType<SuccessMenuControl>());
		Assert.Equal(OptionalTask.States.Failed, gpc.optional.Status);
		// A failed task leaves no PlayerPrefs key under the achievement hash.
		Assert.False(PlayerPrefs.HasKey(gpc.mc.Info.AvHash));

		Tap(Object.FindObjectOfType<SuccessMenuControl>().buttonRestart.graphic);
		Play("wait 3", "key I 0", "wait 3");
		gpc = Object.FindObjectOfType<GamePlayControl>();
		DriveTo(gpc.pTrans, 25f, false, 11f);
		Play("wait 8");
		Assert.Equal(OptionalTask.States.Complete, gpc.optional.Status);
		Assert.True(gReg.ReadMission(gpc.mc.Info.SvHash, gpc.mc.Info.AvHash).a == 1);
	}

	[Fact]
	public void QuitAfterASuccessShowsTheNewRankInTheMenu()
	{
		FinishStraightMission();
		Tap(Object.FindObjectOfType<SuccessMenuControl>().buttonQuit.graphic);
		Play("wait 4");
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.Equal(gpc.rank, gReg.AccInfo.Car[0].MissionInfo[0].rank);
		Assert.Equal(gpc.rank, gReg.AccInfo.Car[0].PointsCurrent);
	}

	[Fact]
	public void RestartAfterAFailReplaysTheMission()
	{
		StartMission(0, 0);
		// With a limit of one second, the time runs out during the three-second wait.
		gpc.timeTotal = 1f;
		Play("wait 3");
		FailMenuControl fail = Object.FindObjectOfType<FailMenuControl>();
		Assert.NotNull(fail);
		Tap(fail.buttonRestart.graphic);
		Play("wait 4");
		GamePlayControl again = Object.FindObjectOfType<GamePlayControl>();
		Assert.NotSame(gpc, again);
		Assert.False(again.missionDone);
		// The straight mission has one zone, so a fresh replay starts with it open again.
		Assert.Equal(1, again.zonesUndone);
	}

	[Fact]
	public void PauseStopsTimeAndResumeRestoresIt()
	{
		StartMission(0, 0);
		Play("key Escape 0", "wait 1");
		PauseMenuControl pause = Object.FindObjectOfType<PauseMenuControl>();
		Assert.True(gpc.Paused);
		Assert.Equal(0f, Time.timeScale);
		Tap(pause.buttonResume.graphic);
		Play("wait 2");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(gpc.Paused);
		// Unity's overloaded == reports a destroyed menu as null, even though the C# reference is
		// still held.
		Assert.True(pause == null);
	}

	[Fact]
	public void NextLoadsTheFollowingMissionAndIsHiddenAfterTheLast()
	{
		FinishStraightMission();
		SuccessMenuControl success = Object.FindObjectOfType<SuccessMenuControl>();
		// A vIn of (2, 2, 0) is what the last mission's menu shows, as the end of this test
		// asserts; after mission 0 the Next button must have another value.
		Assert.NotEqual(new Vector3(2f, 2f, 0f), success.buttonNext.vIn);
		Tap(success.buttonNext.graphic);
		Play("wait 4");
		Assert.Equal(1, gSys.LoadInfo.Mission);
		Assert.Equal(Info(0, 1).SvHash, Object.FindObjectOfType<Mission>().Info.SvHash);

		StartMission(0, 5);
		// The scripted car is removed so that nothing blocks the drive to the zone.
		Object.Destroy(Object.FindObjectOfType<NpcStooge>().gameObject);
		DriveTo(gpc.pTrans, -20f);
		Play("wait 2");
		DriveTo(gpc.pTrans, 10f);
		Play("wait 8");
		Assert.Equal(new Vector3(2f, 2f, 0f), Object.FindObjectOfType<SuccessMenuControl>().buttonNext.vIn);
	}
}
