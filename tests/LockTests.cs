/*
 * Sets gReg.AccInfo directly through Progress and reads the Done flags of gReg.CheckLock to pin
 * the unlock thresholds of each car, and checks both ends of gReg.GetRankSign's scale.
 */
using System.Linq;
using Xunit;

public class LockTests : Fresh
{
	static void Progress(int[] points, int[] achievements)
	{
		// Each car gets the points and achievements at the same index, so achievements must be at
		// least as long as points.
		gReg.AccInfo = new CMID { Car = points.Select((p, i) => new MissionDataGroup { PointsCurrent = p, AchievementsDone = achievements[i] }).ToArray() };
	}

	static bool[] Conditions(CarName car)
	{
		return gReg.CheckLock(car).Select(c => c.Done).ToArray();
	}

	[Fact]
	public void EcoIsAlwaysOpen()
	{
		Progress(new[] { 0, 0, 0, 0 }, new[] { 0, 0, 0, 0 });
		Assert.Equal(new[] { true }, Conditions(CarName.Eco));
	}

	[Fact]
	public void EachCarOpensOnThePointsAndAchievementsOfTheCarsBefore()
	{
		// Each point total here is one below the value used in the passing case: 35 against 36, 53
		// against 54, 71 against 72.
		Progress(new[] { 35, 53, 71, 0 }, new[] { 0, 1, 1, 0 });
		Assert.Equal(new[] { false, false }, Conditions(CarName.Intake));
		Assert.Equal(new[] { false, true }, Conditions(CarName.Bullet));
		Assert.Equal(new[] { false, false, false }, Conditions(CarName.Gem));

		Progress(new[] { 36, 54, 72, 0 }, new[] { 1, 2, 2, 0 });
		Assert.Equal(new[] { true, true }, Conditions(CarName.Intake));
		Assert.Equal(new[] { true, true }, Conditions(CarName.Bullet));
		Assert.Equal(new[] { true, true, true }, Conditions(CarName.Gem));
	}

	[Fact]
	public void RankSignsAtTheEndsOfTheScale()
	{
		Assert.Equal("NO RATING", gReg.GetRankSign(0));
		Assert.Equal("C", gReg.GetRankSign(1));
		Assert.Equal("ULTIMATE", gReg.GetRankSign(9));
		Assert.Equal("", gReg.GetRankSign(10));
	}
}
