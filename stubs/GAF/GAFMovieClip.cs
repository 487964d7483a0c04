// Stand-in for the GAF movie-clip player: a clip of frames that advances one frame an Update while it plays,
// and at its last frame stops and raises on_stop_play. Nothing is drawn.
using System;
using UnityEngine;

public class GAFMovieClip : MonoBehaviour
{
	/// <summary>How many frames the clip has; the host may set it.</summary>
	public int frameCount = 30;

	public int currentFrame { get; private set; }

	bool playing;

	public event Action<GAFMovieClip> on_stop_play;

	public bool isPlaying() { return playing; }

	public void play() { playing = true; }

	public void gotoAndPlay(int frame)
	{
		currentFrame = frame;
		playing = true;
	}

	public void gotoAndStop(int frame)
	{
		currentFrame = frame;
		playing = false;
	}

	void Update()
	{
		if(!playing)
		{
			return;
		}
		currentFrame++;
		if(currentFrame >= frameCount - 1)
		{
			currentFrame = frameCount - 1;
			playing = false;
			if(on_stop_play != null)
			{
				on_stop_play(this);
			}
		}
	}
}
