/*
 * Drives the start-up scenes with Engine.LoadNow and Play scripts and checks where each run ends.
 * Flags preset in PlayerPrefs pick the route: without them scene 0 leads to the policy scene, and
 * with the policy and tutorial flags it runs splash, loader_s, menu, as caught from Engine.Output
 * lines that start with [scene]. The last test saves progress first and checks the totals built in
 * gReg.AccInfo once loader_s loads.
 */
using MissionFormat;
using UnityEngine;
using Xunit;

/// <summary>The way into the game as the start program joins it: splash, policy, loaders and the progress registry.</summary>
public class WayInTests : Fresh
{
	public WayInTests()
	{
		// xUnit creates a new instance for each test, so Game.Register runs before every one.
		Game.Register();
	}

	[Fact]
	public void FirstRunWritesTheDefaultsAndAsksForThePolicy()
	{
		Engine.LoadNow(0);
		Play("wait 10");
		Assert.Equal("policy", Application.loadedLevelName);
		Assert.True(PlayerPrefs.HasKey("sys_fs"));
		Assert.True(gSys.Settings.MusicMenu);
		Assert.False(gSys.Settings.AutoDeturn);
	}

	[Fact]
	public void WithPolicyAndTutorialDoneTheSplashGoesThroughTheLoaderToTheMenu()
	{
		PlayerPrefs.SetInt("sys_policy_ok", 1);
		PlayerPrefs.SetInt("sys_tut_ok", 1);
		System.Collections.Generic.List<string> loaded = new System.Collections.Generic.List<string>();
		Engine.Output = line => { if (line.StartsWith("[scene]")) loaded.Add(line); };
		Engine.LoadNow(0);
		Play("wait 13");
		Assert.Equal(new[] { "[scene] splash", "[scene] loader_s", "[scene] menu" }, loaded);
	}

	[Fact]
	public void AcceptingThePolicyStoresItAndGoesOnToTheTutorial()
	{
		Play("load policy", "wait 1", "tap 100 100", "wait 1");
		Assert.Equal("policy", Application.loadedLevelName);
		// The tap at 100,100 left the policy scene open; this one at 640,108 accepts it.
		Play("tap 640 108", "wait 0.1");
		Assert.True(PlayerPrefs.HasKey("sys_policy_ok"));
		Assert.Equal("loader_t", Application.loadedLevelName);
		Play("wait 3");
		Assert.Equal("tutorial", Application.loadedLevelName);
	}

	[Fact]
	public void TheRegistryCountsSavedRanksAndAchievementsPerCarAndInAll()
	{
		for (int mission = 0; mission < 4; mission++)
			gReg.SaveMission(Info(0, mission).SvHash, 9, 30.5f);
		gReg.SaveAchievement(Info(0, 1).AvHash);
		gReg.SaveMission(Info(2, 7).SvHash, 4, 50f);

		Play("load loader_s");
		MissionInfoData saved = gReg.AccInfo.Car[0].MissionInfo[1];
		Assert.Equal(9, saved.rank);
		// 30.5 s is kept as 3050 hundredths.
		Assert.Equal(3050f, saved.time);
		Assert.True(saved.hasAchievement && saved.achievementDone);
		Assert.Equal(4, gReg.AccInfo.Car[2].MissionInfo[7].rank);
		// Four car 0 missions at rank 9 give 36, and car 2's rank 4 brings the overall count to
		// 40.
		Assert.Equal(36, gReg.AccInfo.Car[0].PointsCurrent);
		Assert.Equal(1, gReg.AccInfo.Car[0].AchievementsDone);
		Assert.Equal(40, gReg.AccInfo.PointsCurrent);
		Assert.Equal(9 * 30, gReg.AccInfo.PointsTotal);
		Assert.Equal(gReg.AccInfo.Car[0].AchievementsTotal + gReg.AccInfo.Car[1].AchievementsTotal + gReg.AccInfo.Car[2].AchievementsTotal + gReg.AccInfo.Car[3].AchievementsTotal, gReg.AccInfo.AchievementsTotal);
		Assert.All(gReg.CheckLock(CarName.Intake), condition => Assert.True(condition.Done));
		Assert.False(gReg.CheckLock(CarName.Bullet)[0].Done);
	}
}
