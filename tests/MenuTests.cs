/*
 * Tests the menu through the Play driver. Each test builds a fresh Play, which logs out, clears
 * the leaderboard server and the manifest, and creates a new host. The test then feeds it click,
 * key, wait and swipe lines and reads GUI.lastFrame, the items drawn in the latest frame. Every
 * check reflects only the frame left by the last Run call. Tests share static state such as
 * Settings, FB and Application.platform, so any test that changes it must put it back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Matches kind as well as text, unlike Play.Shows, which accepts any item with that text, such
	/// as a label carrying the same word.
	/// </summary>
	static bool IsButton(string text) { return GUI.lastFrame.Any(i => i.kind == "button" && i.text == text); }

	[Fact]
	public void MainMenuOpensItsViewsAndEscapeAsksBeforeQuitting()
	{
		Play play = new Play();
		Assert.True(IsButton("PLAY") && IsButton("SETTINGS") && IsButton("LEADERBOARD"));
		// On a non-Android platform EXIT is not drawn; ExitIsOfferedOnAndroidOnly covers the other
		// case.
		Assert.False(play.Shows("EXIT"));
		play.Run("click SETTINGS");
		Assert.True(play.Shows("MUSIC"));
		// Escape closes the open view and returns to the main menu, so the next click hits a
		// main-menu button.
		play.Run("key Escape", "click LEADERBOARD");
		Assert.True(play.Shows("GLOBAL"));
		play.Run("key Escape", "click PLAY");
		Assert.True(play.Shows("SELECT LEVEL"));
		// The first Escape leaves level select; the second, pressed on the main menu, opens the
		// quit confirmation.
		play.Run("key Escape", "key Escape");
		Assert.True(play.Shows("Do you really wanna quit?"));
		play.Run("click ButtonNo");
		Assert.True(IsButton("PLAY"));
		// ButtonNo closes the dialog and returns to the menu without setting hasQuit.
		Assert.False(play.host.hasQuit);
		play.Run("key Escape", "click ButtonYes");
		Assert.True(play.host.hasQuit);
	}

	[Fact]
	public void ExitIsOfferedOnAndroidOnly()
	{
		Application.platform = RuntimePlatform.Android;
		try
		{
			Play play = new Play("click EXIT");
			Assert.True(play.Shows("Do you really wanna quit?"));
		}
		finally
		{
			// Restored in finally so a failing assertion cannot leave later tests running as
			// Android.
			Application.platform = RuntimePlatform.LinuxPlayer;
		}
	}

	[Fact]
	public void LevelsUnlockFromTheSavedManifest()
	{
		Play play = new Play("click PLAY");
		Assert.True(IsButton("1"));
		Assert.False(IsButton("2"));
		// With no manifest only button 1 shows; a saved level of 2 unlocks buttons up to 4, so the
		// highest button is level plus two.
		Settings.setManifest(new Dictionary<string, object> { { "level", 2 } });
		// The wait lets a later frame pick up the new manifest before the buttons are checked.
		play.Run("wait 0.02");
		Assert.True(IsButton("4"));
		Assert.False(IsButton("5"));
	}

	[Fact]
	public void ALevelButtonStoresTheLevelShowsLoadingAndLoadsTheGame()
	{
		Play play = new Play();
		Settings.setManifest(new Dictionary<string, object> { { "level", 0 } });
		play.Run("click PLAY", "click 2");
		// Button 2 stores level 1, because buttons count from one and the stored level from zero.
		Assert.Equal(1, Settings.getLevel());
		Assert.True(play.Shows("loadingTexture"));
		play.Run("wait 0.1");
		Assert.Contains("scene: game", play.output.ToString());
		// The HUD shows the button's number, 2, not the stored index.
		Assert.Equal("2", play.Hud("Lv."));
	}

	[Fact]
	public void SettingsSaveTheDifficultyAndBothVolumesOnClose()
	{
		Play play = new Play("click SETTINGS", "click EASY", "click HARD");
		// EASY then HARD leaves HARD selected, stored as 2.
		Assert.Equal(2, Settings.getDifficulty());
		Assert.True(play.Shows("HARD"));

		GUIItem[] sliders = GUI.lastFrame.Where(i => i.kind == "slider").ToArray();
		// A click a quarter of the way along the first slider sets 0.25 and applies it to Main's
		// audio at once, but nothing reaches PlayerPrefs until the view closes.
		play.Run(string.Format("click {0} {1}", (int)(sliders[0].rect.x + sliders[0].rect.width / 4), (int)sliders[0].rect.center.y));
		Assert.Equal(0.25f, GameObject.Find("Main").audio.volume, 2);
		Assert.False(PlayerPrefs.HasKey("musicVolume"));
		play.Run(string.Format("click {0} {1}", (int)sliders[1].rect.center.x, (int)sliders[1].rect.center.y));
		play.Run("click CloseTexture");
		// Closing saves both volumes: 0.25 from the first slider and 0.5 from the centre of the
		// second.
		Assert.Equal(0.25f, Settings.getMusicVolume(), 2);
		Assert.Equal(0.5f, Settings.getSoundVolume(), 2);
		Assert.True(IsButton("PLAY"));
	}

	[Fact]
	public void LeaderBoardsListRankAvatarNameAndScoreAndScrollByTouch()
	{
		Play play = new Play();
		for(int i = 0; i < 20; i++)
		{
			LeaderBoardServer.Save("rival" + i, "Rival" + i, 9000 - i, null);
		}
		// Logging in first lets the board load; Rival0 has the top score of 9000, so it ranks
		// first.
		play.Run("click FacebookIcon", "click ButtonYes", "click LEADERBOARD");
		List<string> texts = GUI.lastFrame.Select(i => i.text).ToList();
		Assert.DoesNotContain(null, texts);
		int row = texts.IndexOf("Rival0");
		// A row reads rank, one item with non-null text, then name and score, so the rank sits two
		// items before the name.
		Assert.Equal(new[] { "1", "Rival0", "9000" }, new[] { texts[row - 2], texts[row], texts[row + 1] });
		// Rivals were saved with null for the last argument, yet column 5 of a result row still
		// holds a texture, one pixel wide.
		Assert.Equal(1, ((Texture2D)LeaderBoardConnector.GlobalLeaderBoardResult[0][5]).width);

		play.Run("click FRIENDS");
		// The seeded rivals are not friends of the logged-in user, so the FRIENDS view leaves them
		// out.
		Assert.False(play.Shows("Rival0"));
		play.Run("click GLOBAL");

		float top = GUI.lastFrame.First(i => i.text == "Rival0").rect.y;
		// Dragging 200 pixels from the screen centre moves the row up by more than 150 pixels.
		play.Run("swipe 640 360 0 200");
		float dragged = GUI.lastFrame.First(i => i.text == "Rival0").rect.y;
		Assert.True(dragged < top - 150);
		// After release the list keeps moving, so half a second later the row has moved up more
		// than 100 pixels further.
		play.Run("wait 0.5");
		Assert.True(GUI.lastFrame.First(i => i.text == "Rival0").rect.y < dragged - 100);
	}

	[Fact]
	public void LoggingInPushesTheQueuedScoresOnceAndReloadsTheBoards()
	{
		Play play = new Play();
		// Two scores are queued while logged out; logging in must push them, empty the queue and
		// show the higher one, 5000.
		Settings.setLocalPushScore(2500);
		Settings.setLocalPushScore(5000);
		play.Run("click FacebookIcon");
		Assert.True(play.Shows("ButtonYes"));
		play.Run("click ButtonYes");
		Assert.True(FB.IsLoggedIn);
		Assert.False(play.Shows("FacebookIcon"));
		Assert.Equal(string.Empty, Settings.getLocalPushScore());
		play.Run("click LEADERBOARD");
		Assert.True(play.Shows(FB.UserName) && play.Shows("5000"));
	}

	[Fact]
	public void TheLoginDialogClosesOnNo()
	{
		// ButtonNo leaves the user logged out and the main menu showing.
		Play play = new Play("click FacebookIcon", "click ButtonNo");
		Assert.False(FB.IsLoggedIn);
		Assert.True(play.Shows("PLAY"));
	}
}
