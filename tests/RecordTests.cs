/*
 * Checks that mission records written with gReg.SaveMission read back through gReg.ReadMission,
 * which takes the save key and the achievement key and returns rank r, time t in hundredths and
 * achievement flag a. SetAccah stores an encrypted number whose value decides whether earlier
 * records can be read.
 */
using System.Text;
using UnityEngine;
using Xunit;

public class RecordTests : Fresh
{
	const string Saved = "svHashMission001", Achieved = "avHashMission00001ab";

	static void SetAccah(int number)
	{
		// the key ACCAH is stored under: the digits 484 and 776 in gEncrypt's first table, twice base64
		string key = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(System.Convert.ToBase64String(Encoding.UTF8.GetBytes("PRPXXQ"))));
		PlayerPrefs.SetString(key, gEncrypt.EncryptINT(number));
	}

	[Fact]
	public void SavedMissionReadsBackRankAndTimeToTheHundredth()
	{
		gReg.SaveMission(Saved, 7, 83.456f);

		msvgFormat read = gReg.ReadMission(Saved, Achieved);

		Assert.Equal(7, read.r);
		// 83.456 s × 100 = 8345.6, which is stored as 8346.
		Assert.Equal(8346, read.t);
		Assert.Equal(0, read.a);
	}

	[Fact]
	public void TimesWhoseHundredthsRoundToTenOrAHundredSaveAsValidRecords()
	{
		gReg.SaveMission(Saved, 7, 7.9999f);
		// The hundredths of 7.9999 would round to 100; the expected 799 and 00:07:99 show them
		// held at 99 instead of carried into the seconds.
		Assert.Equal(799, gReg.ReadMission(Saved, Achieved).t);
		Assert.Equal("00:07:99", 7.9999f.ToMMSSMS());

		gReg.SaveMission(Saved, 7, 7.1f);
		Assert.Equal(710, gReg.ReadMission(Saved, Achieved).t);
		Assert.Equal("00:07:10", 7.1f.ToMMSSMS());
	}

	[Fact]
	public void AchievementIsReadOnlyUnderTheKeyItWasSavedWith()
	{
		SetAccah(30000);
		gReg.SaveMission(Saved, 5, 20f);
		gReg.SaveAchievement(Achieved);
		Assert.Equal(1, gReg.ReadMission(Saved, Achieved).a);

		// Under a different stored number, both the achievement and the rank saved above read as
		// zero.
		SetAccah(60000);
		msvgFormat read = gReg.ReadMission(Saved, Achieved);
		Assert.Equal(0, read.a);
		Assert.Equal(0, read.r);
	}

	[Fact]
	public void MissingRecordReadsEmpty()
	{
		msvgFormat read = gReg.ReadMission(Saved, Achieved);
		Assert.Equal(0, read.r);
		Assert.Equal(0, read.t);
	}
}
