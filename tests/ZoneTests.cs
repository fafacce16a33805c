/*
 * Exercises ZoneControl through a GamePlayControl and a VehicleCOM that are both disabled, so
 * nothing moves unless a test steps Engine.Frame itself. Zone adds zones and raises the zone
 * counts, Run holds a distance, angle and speed over a span of frames, and Pass closes in and
 * backs away. Rank builds its own Mission and GamePlayControl with one zone and feeds chosen
 * ratings, time and lives to getRating.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>ZoneControl's rules, driven as GamePlayControl drives the active zone, and the rank bands of getRating.</summary>
public class ZoneTests : Fresh
{
	readonly GamePlayControl gpc;
	readonly VehicleCOM car;

	public ZoneTests()
	{
		gpc = new GameObject("GamePlay").AddComponent<GamePlayControl>();
		gpc.enabled = false;
		gpc.missionStarted = true;
		car = new GameObject("car").AddComponent<VehicleCOM>();
		car.enabled = false;
		gpc.pInfo = car;
	}

	ZoneControl Zone(int id, ZoneTypes type, ZoneControl.SectionTimeTypes timer = ZoneControl.SectionTimeTypes.None)
	{
		ZoneControl zone = new GameObject("zone" + id).AddComponent<ZoneControl>();
		zone.ZoneId = id;
		zone.Type = type;
		zone.TrailerOnly = type == ZoneTypes.Pickup;
		zone.sectionTimeType = timer;
		zone.SectionTimeTotal = 30;
		zone.SectionTimeBest = 20;
		gpc.zonesUndone = gpc.zonesTotal += 1;
		return zone;
	}

	void Run(ZoneControl zone, float seconds, float distance, float angle, float kmh)
	{
		car.Data.VeloKmh = kmh;
		// Frames run until the summed frame times reach seconds, so a span of one FrameTime gives
		// exactly one frame.
		for (float t = 0f; t < seconds; t += Engine.FrameTime)
		{
			zone.distance = distance;
			zone.angle = angle;
			Engine.Frame();
		}
	}

	/// <summary>A pass by the zone: closing in from 3 m to the closest distance, then moving away again.</summary>
	void Pass(ZoneControl zone, float closest)
	{
		for (float d = 3f; d > closest; d -= 0.3f)
			Run(zone, Engine.FrameTime, d, 0f, 30f);
		Run(zone, Engine.FrameTime, closest, 0f, 30f);
		for (float d = closest + 0.3f; d < 3f; d += 0.3f)
			Run(zone, Engine.FrameTime, d, 0f, 30f);
	}

	[Fact]
	public void DriveThruRatesTheClosestPointOfThePass()
	{
		ZoneControl wide = Zone(0, ZoneTypes.DriveThru);
		Pass(wide, 2.5f);
		Assert.NotEqual(ZoneControl.States.Cleared, wide.state);
		Pass(wide, 2.05f);
		Assert.Equal(ZoneControl.States.Cleared, wide.state);
		// The pass at 2.5 m left the zone uncleared; this one clears it as the car starts moving
		// away, and being this wide earns only about 0.3.
		Assert.Equal(0.3f, wide.rating, 1);

		ZoneControl centre = Zone(1, ZoneTypes.DriveThru);
		for (float d = 2f; d > 0f; d -= 0.3f)
			Run(centre, Engine.FrameTime, d, 0f, 30f);
		Assert.NotEqual(ZoneControl.States.Cleared, centre.state);
		// The approach ends near 0.2 m without clearing; the first frame farther away clears it at
		// the full rating of 10.
		Run(centre, Engine.FrameTime, 0.3f, 0f, 30f);
		Assert.Equal(ZoneControl.States.Cleared, centre.state);
		Assert.Equal(10f, centre.rating, 1);
	}

	[Fact]
	public void ParkingZoneClearsOnlyWhenTheCarStandsInsideTheRange()
	{
		ZoneControl zone = Zone(0, ZoneTypes.Start);

		// Moving at 5 km/h inside the zone, standing 2 m away and standing at 12° all leave it
		// uncleared.
		Run(zone, 3f, 0.1f, 0.5f, 5f);
		Assert.NotEqual(ZoneControl.States.Cleared, zone.state);
		Run(zone, 3f, 2f, 0.5f, 0f);
		Run(zone, 3f, 0.1f, 12f, 0f);
		Assert.NotEqual(ZoneControl.States.Cleared, zone.state);
		Assert.Equal(0, gpc.zoneCurrentId);

		// One second standing at 0.375 m and 3° is not enough; a second one clears it with a
		// rating of 5 and moves the current zone on.
		Run(zone, 1f, 0.375f, 3f, 0f);
		Assert.NotEqual(ZoneControl.States.Cleared, zone.state);
		Run(zone, 1f, 0.375f, 3f, 0f);
		Assert.Equal(ZoneControl.States.Cleared, zone.state);
		Assert.Equal(5f, zone.rating, 1);
		Assert.Equal(1, gpc.zoneCurrentId);
		Assert.Equal(0, gpc.zonesUndone);
	}

	[Fact]
	public void OnlyTheCurrentZoneActs()
	{
		ZoneControl first = Zone(0, ZoneTypes.DriveThru);
		ZoneControl second = Zone(1, ZoneTypes.DriveThru);

		Run(second, 0.2f, 0.5f, 0f, 30f);
		Assert.Equal(ZoneControl.States.Waiting, second.state);

		Pass(first, 0.35f);
		Assert.Equal(ZoneControl.States.Cleared, first.state);
		Pass(second, 0.5f);
		Assert.Equal(ZoneControl.States.Cleared, second.state);
		Assert.Equal(2, gpc.zoneCurrentId);
	}

	[Fact]
	public void PickupZoneWaitsForTheTrailerToBeHitched()
	{
		ZoneControl zone = Zone(0, ZoneTypes.Pickup);

		Run(zone, 0.5f, 3f, 0f, 0f);
		Assert.False(zone.abstractReady);
		Run(zone, 0.5f, 0.8f, 10f, 2f);
		Assert.True(zone.abstractReady);
		Assert.NotEqual(ZoneControl.States.Cleared, zone.state);

		// Being ready is not enough; the zone clears only once abstractConditionDone is set.
		zone.abstractConditionDone = true;
		Run(zone, 0.1f, 0.8f, 10f, 0f);
		Assert.Equal(ZoneControl.States.Cleared, zone.state);
	}

	[Fact]
	public void SectorTimerRunsFromTheStartZoneToTheStopZone()
	{
		ZoneControl start = Zone(0, ZoneTypes.DriveThru, ZoneControl.SectionTimeTypes.Start);
		ZoneControl stop = Zone(1, ZoneTypes.DriveThru, ZoneControl.SectionTimeTypes.Stop);

		Pass(start, 0.5f);
		Assert.Single(gpc.sectorTimers);
		Assert.True(gpc.sectorTimers[0].enabled);
		// The timer's total comes from SectionTimeTotal, which Zone sets to 30.
		Assert.Equal(30f, gpc.sectorTimers[0].total);

		Pass(stop, 0.5f);
		Assert.False(gpc.sectorTimers[0].enabled);
	}

	int Rank(float zoneRating, float secondsTaken, int lives, float sectorRating = -1f)
	{
		Mission mission = new GameObject("Mission").AddComponent<Mission>();
		mission.Conditions.AuthorTime = 60; // best 64 s, average 68 s, least 76 s
		ZoneControl zone = Zone(0, ZoneTypes.Start);
		zone.rating = zoneRating;
		// This local hides the field, so the constructor's GamePlayControl plays no part in the
		// rating.
		GamePlayControl gpc = new GameObject("GamePlay").AddComponent<GamePlayControl>();
		// Zones is non-public, so reflection puts the single zone into it.
		typeof(GamePlayControl).GetField("Zones", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(gpc, new[] { zone });
		gpc.mc = mission;
		gpc.missionDone = true;
		gpc.timeCurrent = 1200f - secondsTaken;
		gpc.lifeCurrent = lives;
		gpc.zonesTotal = 1;
		if (sectorRating >= 0f)
			gpc.sectorTimers.Add(new GamePlayControl.SectorTimer { rating = sectorRating });
		return gpc.getRating();
	}

	[Fact]
	public void RankBandsFromZoneTimeAndLifeRatings()
	{
		// Against an author time of 60 s a full run gives 9; the average 68 s drops it to 6, and a
		// sector rating of 7 or one life fewer also lowers it.
		Assert.Equal(9, Rank(10f, 60f, 3));
		Assert.Equal(6, Rank(10f, 68f, 3));
		Assert.Equal(7, Rank(10f, 60f, 3, 7f));
		Assert.Equal(6, Rank(10f, 60f, 2));
		Assert.Equal(1, Rank(0f, 80f, 1));
	}
}
