/*
 * Builds a Mission in code, writes it with WriteToFile and reads the text back with ReadFromFile.
 * The tests check that every set field survives, that FilePath and loadingDone stay out of the
 * file, that numbers parse under any culture, and that short, foreign-namespace or higher-version
 * files are refused. One test pins the TimeAverage result for a given set of offsets.
 */
using System;
using MissionFormat;
using UnityEngine;
using Xunit;

public class MissionFileTests : Fresh
{
	static Mission NewMission()
	{
		return new GameObject("Mission").AddComponent<Mission>();
	}

	static Mission Sample()
	{
		Mission m = NewMission();
		m.Info.SvHash = "sv00000000000001";
		m.Info.AvHash = "av000000000000000001";
		m.Info.Theme = Themes.Valley;
		m.Info.includeTrailer = true;
		m.Svar.Point = new Vector3(1.5f, 0f, -20.25f);
		m.Svar.Orientation = 90;
		m.Svar.CamSelfPoint = new Vector3(0f, 5f, -10f);
		m.Conditions.AddLife = -1;
		// Picks the enum member after NoTask by value; the round trip compares only that value.
		m.Conditions.Type = OptionalTask.TypeCollection.NoTask + 1;
		m.Conditions.TimeOffsetDamper = 2.5f;
		m.Zones = new[]
		{
			new ZoneBlock { Id = 0, Type = ZoneTypes.Pickup, isForTrailer = true, TimerType = ZoneControl.SectionTimeTypes.Start, TransformData = new AbstractTransform { PosH = 3f, PosV = 40f, PosGround = 0.1f, Orientation = 180, RotHV = new Vector2(1f, 2f) } },
			new ZoneBlock { Id = 1, Type = ZoneTypes.DriveThru, TimeAuthor = 30 }
		};
		m.NpcDynamics = new[]
		{
			new NpcDynamicBlock { StartZone = new Areal { Position = new Vector2(5f, 6f), Dimension = new Vector2(7f, 8f) }, ColorId = 3,
				WaypointData = new[] { new WaypointProperty { maxKmh = 20f, OnArrival = (NpcStoogePoint.ArrivalOrders)1, TransfromData = new AbstractTransform { PosH = 9f } } } }
		};
		// Both fields get non-default values so the checks below show they are not written and
		// come back as an empty path and false.
		m.FilePath = "/somewhere/Mission1.xml";
		m.loadingDone = true;
		return m;
	}

	[Fact]
	public void WrittenMissionReadsBackFieldForField()
	{
		Mission written = Sample();
		string file = written.WriteToFile();
		Mission read = NewMission();
		read.ReadFromFile(file);

		Assert.Equal(written.Info.SvHash, read.Info.SvHash);
		Assert.Equal(written.Info.AvHash, read.Info.AvHash);
		Assert.True(read.Info.includeTrailer);
		Assert.Equal(written.Svar.Point, read.Svar.Point);
		Assert.Equal(90, read.Svar.Orientation);
		Assert.Equal(-1, read.Conditions.AddLife);
		Assert.Equal(written.Conditions.Type, read.Conditions.Type);
		Assert.Equal(2.5f, read.Conditions.TimeOffsetDamper);
		Assert.Equal(2, read.Zones.Length);
		Assert.Equal(ZoneTypes.Pickup, read.Zones[0].Type);
		Assert.Equal(ZoneControl.SectionTimeTypes.Start, read.Zones[0].TimerType);
		Assert.True(read.Zones[0].isForTrailer);
		Assert.Equal(written.Zones[0].TransformData, read.Zones[0].TransformData);
		Assert.Equal(ZoneTypes.DriveThru, read.Zones[1].Type);
		Assert.Equal(30, read.Zones[1].TimeAuthor);
		Assert.Equal(written.NpcDynamics[0].StartZone, read.NpcDynamics[0].StartZone);
		Assert.Equal(3, read.NpcDynamics[0].ColorId);
		Assert.Equal(20f, read.NpcDynamics[0].WaypointData[0].maxKmh);
		Assert.Equal((NpcStoogePoint.ArrivalOrders)1, read.NpcDynamics[0].WaypointData[0].OnArrival);
		Assert.Equal(9f, read.NpcDynamics[0].WaypointData[0].TransfromData.PosH);
		Assert.True(read.isBuildable);

		Assert.DoesNotContain("FilePath", file);
		Assert.DoesNotContain("loadingDone", file);
		Assert.Equal("", read.FilePath);
		Assert.False(read.loadingDone);
	}

	[Fact]
	public void NumbersReadBackUnderACommaDecimalCulture()
	{
		string file = Sample().WriteToFile();
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		// de-DE uses a comma as decimal separator, so a parse that follows the current culture
		// would misread "2.5".
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try
		{
			Mission read = NewMission();
			read.ReadFromFile(file);
			Assert.Equal(2.5f, read.Conditions.TimeOffsetDamper);
			Assert.Equal(new Vector3(1.5f, 0f, -20.25f), read.Svar.Point);
		}
		finally
		{
			// Restored in finally, so a failing assertion does not leave later tests running under
			// de-DE.
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void TheAverageTimeOfABestOffsetNotBelowTheAverageIsDampedWhole()
	{
		Mission m = NewMission();
		m.Conditions.AuthorTime = 120;
		m.Conditions.TimeBestOffset = 30;
		m.Conditions.TimeAverageOffset = 20;
		// 120 + 20 would give 140; the expected 136 shows the average offset is not added in full
		// when the best offset is larger than it.
		Assert.Equal(136, m.TimeAverage);
	}

	[Fact]
	public void ShortForeignOrLaterFilesAreRefused()
	{
		string file = Sample().WriteToFile();

		Mission tooShort = NewMission();
		// Cutting the text to 79 characters gives an empty Zones array without throwing, unlike
		// the two cases below.
		tooShort.ReadFromFile(file.Substring(0, 79));
		Assert.Empty(tooShort.Zones);

		Assert.Throws<ArgumentException>(() => NewMission().ReadFromFile(file.Replace("urn:ValleyParkingMission", "urn:OtherGame")));
		// Only _Version 1 is accepted; raising it to 2 throws ArgumentException just as a foreign
		// namespace does.
		Assert.Throws<ArgumentException>(() => NewMission().ReadFromFile(file.Replace("_Version=\"1\"", "_Version=\"2\"")));
	}
}
