/*
 * Each test loads the menu with "load loader_m", waits for the scene named menu, and keeps its
 * MenuController in a field; taps go to the Area or button textures of its sub-menus. SaveRanks
 * writes mission records and one achievement through gReg before the menu opens, which is how the
 * tests reach unlocked cars and ranked cards. Settings in gSys are set beforehand, and several
 * tests show that changes made on the settings page take effect only when Back is tapped.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The main menu as the start program builds it, driven by taps.</summary>
public class MenuTests : Fresh
{
	MenuController menu;

	public MenuTests()
	{
		// Runs after Fresh's constructor has reset the engine, so registration happens anew for
		// each test.
		Game.Register();
	}

	void OpenMenu()
	{
		Play("load loader_m", "wait 3");
		Assert.Equal("menu", Application.loadedLevelName);
		// Any reload replaces the controller, so the field must be looked up again after one.
		menu = Object.FindObjectOfType<MenuController>();
	}

	static void SaveRanks(int car, int missions, int rank)
	{
		for (int mission = 0; mission < missions; mission++)
			gReg.SaveMission(Info(car, mission).SvHash, rank, 40f);
		// Only mission 1 of the car gets its achievement, whatever the mission count.
		gReg.SaveAchievement(Info(car, 1).AvHash);
	}

	[Fact]
	public void SettingsAreStoredOnBackAndTheMenuMusicFades()
	{
		gSys.Settings.MusicMenu = true;
		gSys.Settings.Quality = QualityStage.Medium;
		OpenMenu();
		AudioSource music = GameObject.Find("menu_music").audio;
		Play("wait 3");
		Assert.True(music.isPlaying);
		Assert.Equal(1f, music.volume);

		Tap(menu.MenuMain.Settings.Area);
		Play("wait 2");
		Tap(menu.MenuSettings.MusicMenu.Fields[0].Positive);
		Tap(menu.MenuSettings.Steering.Fields[3].Negative);
		// Tapping a field changes nothing yet: MusicMenu still reads true and flips to false only
		// after Back.
		Assert.True(gSys.Settings.MusicMenu);
		Tap(menu.MenuSettings.Back.Area);
		Assert.False(gSys.Settings.MusicMenu);
		Assert.Equal(2, gSys.Settings.Steering);
		Play("wait 3");
		Assert.Equal("menu", Application.loadedLevelName);
		// Three seconds after Back the menu music has faded to volume 0 and stopped.
		Assert.False(music.isPlaying);
		Assert.Equal(0f, music.volume);
	}

	[Fact]
	public void ALongPressOnAButtonIsNoClick()
	{
		OpenMenu();
		Rect start = menu.MenuMain.Start.Area.GetScreenRect();
		// A two-second press and release on Start must not count as a click, so car select stays
		// inactive.
		Play(System.FormattableString.Invariant($"hold {start.center.x} {start.center.y} 2"), "wait 1");
		Assert.False(menu.MenuCarSelect.active);
	}

	[Fact]
	public void AChangedQualityReloadsTheMenu()
	{
		gSys.Settings.Quality = QualityStage.Medium;
		OpenMenu();
		Tap(menu.MenuMain.Settings.Area);
		Play("wait 2");
		Tap(menu.MenuSettings.Quality.Fields[3].Negative);
		Tap(menu.MenuSettings.Back.Area);
		Assert.Equal(QualityStage.High, gSys.Settings.Quality);
		// A quality change sends the game back to loader_m instead of staying in menu.
		Assert.Equal("loader_m", Application.loadedLevelName);
	}

	[Fact]
	public void RevealedResetClearsProgressOnlyWhenResetProgressIsTapped()
	{
		PlayerPrefs.SetInt("sys_fs", 1);
		PlayerPrefs.SetInt("sys_policy_ok", 1);
		PlayerPrefs.SetInt("sys_tut_ok", 1);
		gSys.Settings.Quality = QualityStage.Medium;
		gSys.Settings.MusicMenu = false;
		SaveRanks(0, 1, 6);
		OpenMenu();
		Tap(menu.MenuMain.About.Area);
		// A 16-second hold at (100, 400) on the About page makes DBB visible.
		Play("wait 2", "hold 100 400 16");
		Assert.True(menu.MenuAbout.DBB.Visible);
		Tap(menu.MenuAbout.Back.Area);
		Tap(menu.MenuMain.Settings.Area);
		Play("wait 2");
		Tap(menu.MenuSettings.Quality.Fields[3].Negative);
		Tap(menu.MenuSettings.Back.Area);
		Play("wait 3");
		Assert.Equal("menu", Application.loadedLevelName);
		// Revealing DBB and leaving through Back, then reloading through a quality change, keeps
		// the rank of 6.
		Assert.Equal(6, gReg.AccInfo.Car[0].MissionInfo[0].rank);

		// The quality change reloaded the menu, so the controller is fetched again.
		menu = Object.FindObjectOfType<MenuController>();
		Tap(menu.MenuMain.About.Area);
		Play("wait 2", "hold 100 400 16");
		Tap(menu.MenuAbout.DBB.Area);
		// After the DBB tap, progress is gone (rank 0, no SvHash key) but quality High and
		// MusicMenu false are kept.
		Play("wait 13");
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.Equal(0, gReg.AccInfo.Car[0].MissionInfo[0].rank);
		Assert.False(PlayerPrefs.HasKey(Info(0, 0).SvHash));
		Assert.Equal(QualityStage.High, gSys.Settings.Quality);
		Assert.False(gSys.Settings.MusicMenu);
	}

	[Fact]
	public void ALockedCarShowsItsConditionsAndNoEnterUntilTheyHold()
	{
		OpenMenu();
		Tap(menu.MenuMain.Start.Area);
		// Next from the first car shows Intake, locked behind two unlock conditions.
		Tap(menu.MenuCarSelect.Next.Area);
		Assert.Equal(2, menu.MenuCarSelect.UnlockInfo.Length);
		Assert.False(menu.MenuCarSelect.Enter.Visible);
		Assert.True(menu.MenuCarSelect.Lock.Visible);
		// Tapping the lock itself must not open mission select.
		Tap(menu.MenuCarSelect.Lock.Area);
		Assert.False(menu.MenuMissionSelect.active);

		// Four rank-9 records and one achievement on car 0 are enough to clear both Intake
		// conditions, as the assertions below show.
		SaveRanks(0, 4, 9);
		OpenMenu();
		Tap(menu.MenuMain.Start.Area);
		Tap(menu.MenuCarSelect.Next.Area);
		Assert.Empty(menu.MenuCarSelect.UnlockInfo);
		Assert.True(menu.MenuCarSelect.Enter.Visible);
		Tap(menu.MenuCarSelect.Enter.Area);
		Assert.True(menu.MenuMissionSelect.active);
		Assert.Equal((int)CarName.Intake, gSys.LoadInfo.Car);
	}

	[Fact]
	public void AMissionCardOpensTheDialogAndOkLoadsThatMission()
	{
		OpenMenu();
		Tap(menu.MenuMain.Start.Area);
		Tap(menu.MenuCarSelect.Enter.Area);
		Play("wait 2");
		// Cards count from 1 and missions from 0: card 3 sets LoadInfo.Mission to 2 and loads
		// mission 2's file.
		MenuMissionButton card = Object.FindObjectsOfType<MenuMissionButton>().First(b => b.refMissionNum == 3);
		Tap(card.myBase);
		Assert.Equal(0, gSys.LoadInfo.Car);
		Assert.Equal(2, gSys.LoadInfo.Mission);
		Assert.Equal(Themes.Valley, gSys.LoadInfo.Theme);
		Assert.Contains(Info(0, 2).SvHash, gSys.LoadInfo.MissionDef);

		Play("wait 2");
		Tap(menu.MissionDisplay.Dialog.buttonCancel);
		Assert.True(menu.MenuMissionSelect.active);
		// Cancel clears MissionDef back to an empty string.
		Assert.Equal("", gSys.LoadInfo.MissionDef);
		Play("wait 2");
		Tap(Object.FindObjectsOfType<MenuMissionButton>().First(b => b.refMissionNum == 3).myBase);
		Play("wait 2");
		Tap(menu.MissionDisplay.Dialog.buttonOk);
		Assert.Equal("loader_w", Application.loadedLevelName);
	}

	[Fact]
	public void TheDialogEndsItsAnimationOnTheMissionsRankCircleAndNumber()
	{
		SaveRanks(0, 3, 6);
		OpenMenu();
		Tap(menu.MenuMain.Start.Area);
		Tap(menu.MenuCarSelect.Enter.Area);
		Play("wait 2");
		Tap(Object.FindObjectsOfType<MenuMissionButton>().First(b => b.refMissionNum == 3).myBase);
		// With 0.3-second frames the 2-second wait runs in about seven frames, so the dialog's
		// animation must land on its end values in large steps; finally restores the frame time
		// even if Play throws.
		Engine.FrameTime = 0.3f;
		try { Play("wait 2"); }
		finally { Engine.FrameTime = 1f / 30f; }
		// circle_6 matches rank 6, saved for mission 2, the mission behind card 3.
		GUITexture circle = menu.MissionDisplay.Dialog.transform.FindChild("circle_6").guiTexture;
		Assert.True(circle.enabled);
		Assert.Equal(0.5f, circle.color.a);
		Assert.Equal(0.5f, menu.MissionDisplay.Dialog.transform.FindChild("base").guiTexture.color.a);
		// The mission number shows with two digits, so card 3 reads "03".
		Assert.Equal("03", menu.MissionDisplay.Dialog.transform.FindChild("number").guiText.text);
	}

	[Fact]
	public void MissionPagesWrapRound()
	{
		SaveRanks(1, 6, 9);
		OpenMenu();
		Tap(menu.MenuMain.Start.Area);
		Tap(menu.MenuCarSelect.Previous.Area);
		Play("wait 1");
		Tap(menu.MenuCarSelect.Previous.Area);
		Play("wait 1");
		Tap(menu.MenuCarSelect.Enter.Area);
		// Two Previous taps from the first car land on Bullet, so the car list wraps backwards.
		Assert.Equal((int)CarName.Bullet, gSys.LoadInfo.Car);

		Play("wait 2");
		Assert.Equal(Enumerable.Range(1, 6), OnScreenCards());
		Tap(menu.MenuMissionSelect.Previous.Area);
		Play("wait 2");
		// Previous from the first page shows cards 7 to 12, and Next goes back to 1 to 6: pages of
		// six wrap both ways.
		Assert.Equal(Enumerable.Range(7, 6), OnScreenCards());
		Tap(menu.MenuMissionSelect.Next.Area);
		Play("wait 2");
		Assert.Equal(Enumerable.Range(1, 6), OnScreenCards());
	}

	static int[] OnScreenCards()
	{
		// Only cards with an existing, enabled base texture count as on screen.
		return Object.FindObjectsOfType<MenuMissionButton>().Where(b => b.myBase && b.myBase.enabled).Select(b => b.refMissionNum).OrderBy(n => n).ToArray();
	}
}
