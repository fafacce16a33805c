/*
 * Drives missions with key commands and DriveTo, then reads GamePlayControl's counters
 * (missionDone, zonesUndone, lifeCurrent, rank and the optional task state) to check how the
 * mission reacts. Some tests set GamePlayControl fields such as timeTotal or zonesRating directly
 * to reach an outcome without driving.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>Missions played in the world scene as the start program builds it, driven by keys.</summary>
public class MissionTests : MissionBase
{
	[Fact]
	public void AStraightMissionIsClearedByStoppingInTheZone()
	{
		StartMission(0, 0);
		DriveTo(gpc.pTrans, -35f);
		Play("wait 2");
		Assert.True(gpc.missionDone);
		Assert.Equal(0, gpc.zonesUndone);
		// Three lives left means no hit on the way; a hit drops the count to 2, as the cone test
		// shows.
		Assert.Equal(3, gpc.lifeCurrent);
		Assert.InRange(gpc.rank, 1, 9);
	}

	[Fact]
	public void OnAHandheldTheCarIsDrivenByTouchWithGasWheelAndBrake()
	{
		// deviceType is static, so finally sets it back to Desktop for later tests.
		SystemInfo.deviceType = DeviceType.Handheld;
		try
		{
			StartMission(0, 0);
			VehicleInput.MobileKeyData keys = gpc.pInfo.vInput.mKeys;
			Vector2 gas = keys.Gas.GetScreenRect().center, brake = keys.Brake.GetScreenRect().center, wheel = keys.Wheel.texCenter;
			Play(FormattableString.Invariant($"hold {gas.x} {gas.y} 2"));
			Assert.True(gpc.pInfo.Data.VeloKmh > 20f);
			// A 400-pixel drag across the wheel, 30 pixels below its centre, must leave a yaw
			// between 10 and 90 degrees.
			Play(FormattableString.Invariant($"drag {wheel.x - 200f} {wheel.y + 30f} {wheel.x + 200f} {wheel.y + 30f} 1"));
			Assert.InRange(gpc.pTrans.eulerAngles.y, 10f, 90f);
			Play(FormattableString.Invariant($"hold {brake.x} {brake.y} 3"));
			Assert.True(gpc.pInfo.Data.VeloKmh < 0.5f);
		}
		finally
		{
			SystemInfo.deviceType = DeviceType.Desktop;
		}
	}

	[Fact]
	public void AnEngineStartedWithoutItsStartSoundRunsAndStopsAgain()
	{
		gSys.LoadInfo.MissionDef = ((TextAsset)Resources.Load("Missions/Car0/Mission0")).text;
		Play("load loader_w", "wait 2");
		gpc = UnityEngine.Object.FindObjectOfType<GamePlayControl>();
		// With the start sound disabled, the first "key I 0" must still start the engine and the
		// second must stop it.
		gpc.pInfo.vSound.StartEngine.enabled = false;
		Play("key I 0", "wait 1");
		Assert.True(gpc.pInfo.Data.IsRunning);
		Play("key I 0", "wait 1");
		Assert.False(gpc.pInfo.Data.IsRunning);
	}

	[Fact]
	public void HittingAConeCostsALife()
	{
		StartMission(0, 1);
		Play("key UpArrow 1", "key LeftArrow 0.2", "key UpArrow 0.3", "key RightArrow 0.2", "key UpArrow 1", "wait 2");
		// One life lost out of three, and the mission goes on.
		Assert.Equal(2, gpc.lifeCurrent);
		Assert.False(gpc.missionDone);
	}

	[Fact]
	public void RunningOutOfTimeFailsTheMission()
	{
		StartMission(0, 0);
		// Sets the limit two seconds past the time already used: if 10 s have passed, timeTotal
		// becomes 12, so the mission is still running after one second and failed after three.
		gpc.timeTotal = Time.timeSinceLevelLoad - gpc.timeStarted + 2f;
		Play("wait 1");
		Assert.False(gpc.missionDone);
		Play("wait 2");
		Assert.True(gpc.missionDone);
		Assert.Equal(1, gpc.zonesUndone);
	}

	[Fact]
	public void BackingUpToTheTrailerHitchesItAndClearsThePickup()
	{
		StartMission(0, 3);
		// The child transform named link, not the car's own pivot, is reversed to z = -64.
		DriveTo(gpc.pTrans.FindChild("link"), -64f, true);
		Play("wait 1");
		Assert.True(gpc.pInfo.trailer.mounted);
		// Zone id 1 is current, so pickup zone 0 counts as done.
		Assert.Equal(1, gpc.zoneCurrentId);
		Play("key A 0", "key UpArrow 2");
		// Driving forward for two seconds pulls the trailer past z = -60, which it does only when
		// mounted.
		Assert.True(gpc.pInfo.trailer.transform.position.z > -60f);
	}

	[Fact]
	public void ReversingFailsTheOnlyForwardTask()
	{
		StartMission(0, 1);
		Assert.Equal(OptionalTask.TypeCollection.OnlyForward, gpc.optional.Type);
		// Y selects reverse, as DriveTo uses it.
		Play("key Y 0", "key UpArrow 3", "wait 1");
		Assert.Equal(OptionalTask.States.Failed, gpc.optional.Status);
	}

	[Fact]
	public void StraightDrivingBetweenTwoShortRightTurnsIsNotCountedAgainstTheSteerOnlyLeftTask()
	{
		StartMission(3, 1);
		Assert.Equal(OptionalTask.TypeCollection.SteerOnlyLeft, gpc.optional.Type);
		// A 0.2-second and a 0.1-second right tap with straight driving between them must not fail
		// the task.
		Play("key UpArrow 0.6", "key RightArrow 0.2", "wait 0.1", "key UpArrow 1", "key RightArrow 0.1", "wait 0.1");
		Assert.NotEqual(OptionalTask.States.Failed, gpc.optional.Status);
	}

	[Fact]
	public void TheRankFollowsZonesTimeAndLives()
	{
		StartMission(0, 0);
		DriveTo(gpc.pTrans, -35f);
		Play("wait 2");
		int best = gpc.rank;
		gpc.zonesRating = 0f;
		gpc.lifeCurrent = 1;
		// With zonesRating at 0 and one life left, getRating must fall below the rank the run
		// earned.
		Assert.True(gpc.getRating() < best);
	}

	[Fact]
	public void ASectorTimerRatesTheTimeBetweenBestAndTotal()
	{
		StartMission(0, 2);
		gpc.createNewSectorTimerField(20, 10);
		Play("wait 15");
		gpc.StopSectorTimerField();
		// The 15 seconds waited lie midway between 10 and 20, and the expected rating near 5 lies
		// midway as well.
		Assert.InRange(gpc.sectorTimers[0].rating, 4.5f, 5.5f);
		Assert.False(gpc.sectorTimers[0].failed);
	}
}
