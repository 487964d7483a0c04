using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the example host as a player does, and reads what the last frame showed.
/// </summary>
public class Play
{
	public readonly StringWriter output = new StringWriter();
	public readonly GameHost host;

	public Play(params string[] lines)
	{
		FB.Logout();
		LeaderBoardServer.Clear();
		LeaderBoardConnector.isShowFBLogin = false;
		Settings.manifest = null;
		host = new GameHost(output);
		Run(lines);
	}

	/// <summary>From the menu: PLAY, then the level button of that number.</summary>
	public static Play Game(int level = 1)
	{
		return new Play().Start(level);
	}

	public Play Start(int level)
	{
		return Run("click PLAY", "click " + level, "wait 0.1");
	}

	public Play Run(params string[] lines)
	{
		foreach(string line in lines)
		{
			host.Run(line);
		}
		return this;
	}

	public bool Shows(string text) { return GUI.lastFrame.Any(i => i.text == text); }

	/// <summary>The HUD's value for SCORE, LIFE, HITS, Lv. or TARGET (HITS before its slash).</summary>
	public string Hud(string name)
	{
		List<string> labels = GUI.lastFrame.Where(i => i.kind == "label").Select(i => i.text).ToList();
		int index = new[] { "SCORE", "LIFE", "HITS", "Lv.", "TARGET" }.ToList().IndexOf(name);
		return labels[labels.IndexOf("TARGET") + 1 + index].Split('/')[0];
	}

	public int HudNumber(string name) { return int.Parse(Hud(name)); }

	public string Callout()
	{
		GameObject display = GameObject.Find("DistanceDisplay");
		return display == null ? null : display.GetComponent<TextMesh>().text;
	}

	/// <summary>Taps the base, swipes in the perfect window and waits for the callout; returns its text.</summary>
	public string Strike(string swipe = "-80 -70")
	{
		Run("tap Base", "wait 1.2", "swipe 640 360 " + swipe);
		return WaitForCallout();
	}

	public string WaitForCallout()
	{
		for(int i = 0; i < 80 && Callout() == null; i++)
		{
			Run("wait 0.25");
		}
		return Callout();
	}

	/// <summary>Runs the action with the level's target score changed, then puts the target back.</summary>
	public static void WithTarget(int level, int score, System.Action action)
	{
		int target = Settings.levelTargetScores[level];
		Settings.levelTargetScores[level] = score;
		try
		{
			action();
		}
		finally
		{
			Settings.levelTargetScores[level] = target;
		}
	}

	public static int Count(string prefix)
	{
		return Object.FindObjectsOfType(typeof(GameObject)).Count(g => g.name.StartsWith(prefix));
	}

	public GilliPlayer Player { get { return GameObject.Find("Player").GetComponent<GilliPlayer>(); } }

	public Camera Camera { get { return GameObject.Find("Main Camera").camera; } }

	public AudioSource[] Sounds { get { return GameObject.Find("Main Camera").GetComponents<AudioSource>(); } }
}
