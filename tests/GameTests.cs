/*
 * Drives the game end to end through the Play helper. Each test sets up settings or a manifest,
 * starts a level, and feeds input as script strings (tap, swipe, pinch, click, key, wait). It then
 * asserts on scene objects, HUD texts, Time.timeScale, sounds, PlayerPrefs and saved settings. The
 * wait lengths decide which stage of a shot the asserts see. Random.seed is set just before a
 * strike whose outcome must repeat.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
	[Fact]
	public void TheFieldHasTreesPlantsAndTwoFieldersOnEasyLevelOne()
	{
		Play play = Play.Game();
		Assert.Equal(2, Play.Count("African_"));
		Assert.True(Play.Count("AshokTree") > 50);
		Assert.Equal(1, Play.Count("Plant1_3"));
		Assert.Equal(0, Play.Count("Hut1_"));
		Assert.Null(GameObject.Find("PegionAnim"));
		Assert.Equal(2100, GameObject.Find("Danda").renderer.material.renderQueue);
	}

	[Fact]
	public void HardPlacesSixFieldersAndLevelThreeAddsItsBuildings()
	{
		Play play = new Play();
		Settings.setDifficulty(2);
		Settings.setManifest(new System.Collections.Generic.Dictionary<string, object> { { "level", 1 } });
		play.Start(3);
		Assert.Equal(6, Play.Count("African_"));
		Assert.Equal(1, Play.Count("Well_34"));
		Assert.Equal(1, Play.Count("Hut1_25"));
		Assert.Equal(0, Play.Count("House3_"));
		Assert.NotNull(GameObject.Find("PegionAnim"));
	}

	[Fact]
	public void ASwipeInThePerfectWindowHitsAndTheDistanceIsScored()
	{
		Play play = Play.Game();
		int distance = int.Parse(play.Strike());
		// The callout is the distance as a number. After the wait it must equal the score, with
		// one hit used from 50 and no life lost.
		Assert.True(distance > 0);
		Assert.Null(play.Player.possibleCatcher);
		play.Run("wait 2.5");
		Assert.Equal(distance, play.HudNumber("SCORE"));
		Assert.Equal(49, play.HudNumber("HITS"));
		Assert.Equal(5, play.HudNumber("LIFE"));
	}

	[Fact]
	public void ATapWithoutASwipeCostsALifeAndAHit()
	{
		Play play = new Play();
		// Turning off the first run skips the help that freezes time on the first tap, as the last
		// test shows.
		Settings.setIsFirstRun(false);
		play.Start(1).Run("tap Base", "wait 5");
		Assert.Equal(4, play.HudNumber("LIFE"));
		Assert.Equal(49, play.HudNumber("HITS"));
		Assert.Equal(0, play.HudNumber("SCORE"));
	}

	[Fact]
	public void TheFielderAtThePredictedLandingPointCatches()
	{
		Play play = Play.Game();
		// Seeded after the level starts and before the strike, so this strike's outcome repeats. A
		// catch costs a life and scores nothing.
		Random.seed = 13;
		Assert.Equal("Got it!", play.Strike("-84.4 -53.6"));
		Assert.Equal("African_57", play.Player.possibleCatcher.name);
		play.Run("wait 2.5");
		Assert.Equal(4, play.HudNumber("LIFE"));
		Assert.Equal(0, play.HudNumber("SCORE"));
	}

	[Fact]
	public void TouchingAnOutOnTouchObjectIsOut()
	{
		Play play = Play.Game();
		Assert.Equal("Out!", play.Strike("100 0"));
		play.Run("wait 2.5");
		Assert.Equal(4, play.HudNumber("LIFE"));

		play = Play.Game();
		// As a trigger the wall must still give Out, so contact counts whether the collider is
		// solid or a trigger.
		GameObject.Find("Wall").collider.isTrigger = true;
		Assert.Equal("Out!", play.Strike("100 0"));
	}

	[Fact]
	public void ABoundaryIsOutOnlyOutsideTheAllowedAngles()
	{
		Play play = Play.Game();
		Random.seed = 4;
		Assert.Equal("Out!", play.Strike("-100 0"));

		play = Play.Game();
		Random.seed = 10;
		string distance = play.Strike("-84.4 -53.6");
		// The ball ends past x 255, yet the shot is scored because it is inside the allowed
		// angles.
		Assert.True(GameObject.Find("Gilli").transform.position.x > 255f);
		play.Run("wait 2.5");
		Assert.Equal(distance, play.Hud("SCORE"));
	}

	[Fact]
	public void AShotThroughThePigeonAreaFliesThePigeons()
	{
		Play play = new Play();
		Settings.setManifest(new System.Collections.Generic.Dictionary<string, object> { { "level", 0 } });
		play.Start(2);
		GameObject pigeons = GameObject.Find("PegionAnim");
		Vector3 home = pigeons.transform.position;
		play.Strike("-77 -64");
		// The pigeons are parked at x -1000 while the shot crosses their area, and they are back
		// home after four seconds.
		Assert.Equal(-1000f, pigeons.transform.position.x);
		play.Run("wait 4");
		Assert.Equal(home, pigeons.transform.position);
	}

	[Fact]
	public void TheHudMutesPausesResumesAndGoesHome()
	{
		Play play = Play.Game();
		// The HUD at the start of level one: no score, five lives, 50 hits, level 1, target 2500.
		Assert.Equal(new[] { "0", "5", "50", "1", "2500" }, new[] { "SCORE", "LIFE", "HITS", "Lv.", "TARGET" }.Select(play.Hud));
		play.Run("click ButtonUnMuteTexture");
		Assert.Equal(1, PlayerPrefs.GetInt("isMute"));
		// Mute is saved as 1 under isMute, every sound is muted, and the mute texture shows.
		Assert.True(play.Sounds.All(s => s.mute) && play.Shows("ButtonMuteTexture"));

		play.Run("tap Base", "wait 1.2", "swipe 640 360 -80 -70", "wait 0.4");
		// Sound 4 plays during the shot; pausing stops it and sets timeScale to 0, and resuming
		// restarts it.
		Assert.True(play.Sounds[4].isPlaying);
		play.Run("click ButtonPause");
		Assert.True(play.Shows("GAME PAUSED"));
		Assert.Equal(0f, Time.timeScale);
		Assert.False(play.Sounds[4].isPlaying);
		play.Run("click ButtonResume");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(play.Sounds[4].isPlaying);

		play.Run("click ButtonHomeTexture");
		Assert.True(play.Shows("Do you wanna go home?"));
		play.Run("click ButtonYes");
		Assert.Equal("menu", Engine.loadedScene);
	}

	[Fact]
	public void EscapeInTheGameOpensTheHomeDialogAndAgainResumes()
	{
		Play play = Play.Game().Run("key Escape");
		Assert.True(play.Shows("Do you wanna go home?") && play.Player.isPaused);
		play.Run("key Escape");
		Assert.False(play.Shows("Do you wanna go home?") || play.Player.isPaused);
	}

	[Fact]
	public void LosingAllLivesShowsYouLoseAndSavesNothing()
	{
		Play play = new Play();
		Settings.setIsFirstRun(false);
		play.Start(1);
		for(int i = 0; i < 5; i++)
		{
			// Each tap without a swipe costs a life, so five taps use them all.
			play.Run("tap Base", "wait 4");
		}
		Assert.True(play.Shows("YOU LOSE"));
		Assert.True(LeaderBoardConnector.isShowFBLogin);
		// A loss stores no manifest and no score to push, and it asks for the Facebook login.
		Assert.Null(Settings.getManifest());
		Assert.Equal(string.Empty, Settings.getLocalPushScore());
		play.Run("click ButtonReplayTexture");
		Assert.Equal(5, play.HudNumber("LIFE"));
	}

	[Fact]
	public void AfterALostGameTheMenuAsksForTheLogin()
	{
		Play play = new Play();
		Settings.setIsFirstRun(false);
		play.Start(1);
		play.Player.livesRemaining = 1;
		play.Run("tap Base", "wait 4", "click ButtonMenuTexture", "wait 0.1");
		Assert.Equal("menu", Engine.loadedScene);
		Assert.True(play.Shows("Login with Facebook\r\nto join the leaderboard?"));
	}

	[Fact]
	public void RunningOutOfHitsEndsTheGameOnceTheLastStrikeIsScored()
	{
		Play.WithTarget(0, 100, () =>
		{
			Play play = Play.Game();
			play.Player.hitsRemaining = 1;
			string distance = play.Strike();
			// The last hit is counted at once, but the win waits until the strike is scored; its
			// distance is then kept to push later.
			Assert.Equal("0", play.Hud("HITS"));
			play.Run("wait 4");
			Assert.True(play.Shows("YOU WIN"));
			Assert.Equal(distance, Settings.getLocalPushScore());
		});
	}

	[Fact]
	public void ReachingTheTargetOpensTheNextLevelAndTheWinIsSavedOnce()
	{
		Play.WithTarget(0, 100, () =>
		{
			Play play = Play.Game();
			Assert.False(play.Shows("ButtonNextLevel"));
			string distance = play.Strike();
			play.Run("wait 2.5");
			Assert.Equal("WON", play.Hud("TARGET"));
			play.Run("click ButtonNextLevel");
			Assert.True(play.Shows("Wanna go next Level?\r\nCurrent level ends..."));
			play.Run("click ButtonYes", "wait 0.5");
			Assert.True(play.Shows("YOU WIN"));
			// The win gives level index 0 a rating of 3. Going to the next level afterwards must
			// not change the pushed score.
			Assert.Equal("3", ((System.Collections.Generic.Dictionary<string, object>)Settings.getManifest()["level0"])["levelRating"].ToString());
			Assert.Equal(distance, Settings.getLocalPushScore());

			play.Run("click CloseTexture");
			Assert.True(play.Shows("LEVEL UP +1"));
			play.Run("click ButtonNextLevel", "wait 0.1");
			Assert.Equal("2", play.Hud("Lv."));
			Assert.Equal("0", play.Hud("SCORE"));
			Assert.Equal(distance, Settings.getLocalPushScore());
		});
	}

	[Fact]
	public void ALoggedInWinGoesToTheLeaderBoard()
	{
		Play.WithTarget(0, 100, () =>
		{
			Play play = new Play("click FacebookIcon", "click ButtonYes").Start(1);
			string distance = play.Strike();
			play.Run("wait 2.5", "click ButtonNextLevel", "click ButtonYes", "wait 0.5");
			// Logged in through the menu, the score goes to the leaderboard's first entry, and
			// nothing is left to push.
			Assert.Equal(distance, LeaderBoardServer.Scores(null)[0][3].ToString());
			Assert.Equal(string.Empty, Settings.getLocalPushScore());
		});
	}

	[Fact]
	public void TheLastLevelHasNoNextLevelButton()
	{
		Play.WithTarget(9, 0, () =>
		{
			Play play = new Play();
			Settings.setManifest(new System.Collections.Generic.Dictionary<string, object> { { "level", 8 } });
			play.Start(10);
			// With manifest level 8 and level 10 started, TARGET reads WON before any shot, and no
			// next level is offered.
			Assert.Equal("WON", play.Hud("TARGET"));
			Assert.False(play.Shows("ButtonNextLevel"));
		});
	}

	[Fact]
	public void TheCameraPansAndZoomsWithinItsLimitsWhileIdle()
	{
		Play play = Play.Game();
		float x = play.Camera.transform.position.x;
		play.Run("swipe 640 360 100 0", "wait 1");
		// A 100 pixel swipe to the right moves the camera left by more than 5 units; a huge swipe
		// stops near x 132.
		Assert.True(play.Camera.transform.position.x < x - 5f);
		play.Run("swipe 640 360 -5000 0", "wait 2");
		Assert.InRange(play.Camera.transform.position.x, 130f, 134f);

		play.Run("pinch 640 360 2");
		// Going by the asserts, pinch factor 2 gives a size of 20, 4 is held between 10 and 12,
		// and 0.1 between 50 and 100.
		Assert.Equal(20f, play.Camera.orthographicSize, 1);
		play.Run("pinch 640 360 4");
		Assert.InRange(play.Camera.orthographicSize, 10f, 12f);
		play.Run("pinch 640 360 0.1");
		Assert.InRange(play.Camera.orthographicSize, 50f, 100f);
	}

	[Fact]
	public void TheCameraZoomsOutOnAHitAndInOnTheResult()
	{
		Play play = Play.Game();
		play.Run("tap Base", "wait 1.2", "swipe 640 360 -80 -70", "wait 1.5");
		// Mid-flight the camera zooms out beyond 50, and after the callout it zooms back under 15.
		Assert.True(play.Camera.orthographicSize > 50f);
		play.WaitForCallout();
		play.Run("wait 1.5");
		Assert.True(play.Camera.orthographicSize < 15f);
	}

	[Fact]
	public void TheFirstRunFreezesTimeWithTheHelpUntilTheSwipe()
	{
		Play play = Play.Game().Run("tap Base", "wait 1.5");
		// On the first run, time stops with the help shown until the swipe. Afterwards isFirstRun
		// is saved as 0, and the next tap no longer freezes time.
		Assert.Equal(0f, Time.timeScale);
		Assert.True(play.Shows("helpGreenBar") && play.Shows("helpSwipeDir"));
		play.Run("swipe 640 360 -80 -70", "wait 0.02");
		Assert.Equal(1f, Time.timeScale);
		play.WaitForCallout();
		play.Run("wait 4", "tap Base", "wait 1.5");
		Assert.Equal(0, PlayerPrefs.GetInt("isFirstRun"));
		Assert.Equal(1f, Time.timeScale);
		Assert.False(play.Shows("helpSwipeDir"));
	}
}
