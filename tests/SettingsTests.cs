/*
 * Checks how Settings.setManifest(level, score, livesLost) records a result: the star rating, the
 * highest level won, and the comma-separated queue of scores waiting for upload. The constructor
 * resets the engine and logs out before every test, because xUnit builds a new instance for each
 * one.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SettingsTests
{
	public SettingsTests()
	{
		Engine.Reset();
		FB.Logout();
	}

	static string Rating(int level)
	{
		return ((Dictionary<string, object>)Settings.getManifest()["level" + level])["levelRating"].ToString();
	}

	[Fact]
	public void StarsFollowLivesLostAndNeverGoDown()
	{
		// Lives lost set the stars: 0 gives 3, 2 gives 2 and 3 gives 1.
		Settings.setManifest(0, 2500, 0);
		Settings.setManifest(1, 5000, 2);
		Settings.setManifest(2, 6000, 3);
		Assert.Equal("3", Rating(0));
		Assert.Equal("2", Rating(1));
		Assert.Equal("1", Rating(2));

		// A worse result keeps the stored 3, while a better one raises level 1 from 2 to 3.
		Settings.setManifest(0, 2600, 4);
		Settings.setManifest(1, 5000, 0);
		Assert.Equal("3", Rating(0));
		Assert.Equal("3", Rating(1));
	}

	[Fact]
	public void TheHighestLevelWonIsKept()
	{
		Settings.setManifest(3, 7000, 0);
		Settings.setManifest(1, 5000, 0);
		Assert.Equal("3", Settings.getManifest()["level"].ToString());
	}

	[Fact]
	public void ALostLevelChangesNothing()
	{
		// A score of 2499 on level 0 is a loss, so no manifest is created and nothing is queued.
		Settings.setManifest(0, 2499, 0);
		Assert.Null(Settings.getManifest());
		Assert.Equal(string.Empty, Settings.getLocalPushScore());
	}

	[Fact]
	public void WonScoresQueueLocallyWhileLoggedOut()
	{
		Settings.setManifest(0, 2500, 0);
		Settings.setManifest(1, 5000, 1);
		// While logged out, each score that wins a level is appended to the queue in order.
		Assert.Equal("2500,5000", Settings.getLocalPushScore());
	}
}
