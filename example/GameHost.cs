// Runs the input commands: each one feeds the input of the next frames and runs them, or prints what it asks for.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public class GameHost
{
	readonly TextWriter output;
	string shownScene;

	public bool hasQuit { get; private set; }

	/// <summary>Registers the scenes and starts at the menu.</summary>
	public GameHost(TextWriter output)
	{
		this.output = output;
		Engine.Reset();
		Scenes.Register();
		Engine.LoadScene("menu");
		Frames(1);
	}

	/// <summary>Runs frames of 0.02 s, printing each scene load and a quit.</summary>
	public void Frames(int count)
	{
		for(int i = 0; i < count && !hasQuit; i++)
		{
			Engine.Frame();
			if(Engine.loadedScene != shownScene)
			{
				shownScene = Engine.loadedScene;
				output.WriteLine("scene: " + shownScene);
			}
			if(Application.isQuitRequested)
			{
				hasQuit = true;
				output.WriteLine("quit");
			}
		}
	}

	static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

	public void Run(string line)
	{
		string[] words = line.Split('#')[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if(words.Length == 0)
		{
			return;
		}
		string rest = string.Join(" ", words.Skip(1));
		switch(words[0])
		{
			case "wait":
				Frames((int)Math.Round(Number(rest) / Engine.FrameTime));
				break;
			case "click":
				Click(words);
				break;
			case "key":
				Input.SetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), rest));
				Frames(2);
				break;
			case "tap":
				// As a touch on the object: OnMouseDown reaches it only through an enabled collider.
				GameObject target = GameObject.Find(rest);
				if(target != null && target.collider != null && target.collider.enabled)
				{
					target.SendMessage("OnMouseDown");
				}
				Frames(1);
				break;
			case "swipe":
				Drag(new Vector2(Number(words[1]), Number(words[2])), new Vector2(Number(words[3]), Number(words[4])));
				break;
			case "pinch":
				Pinch(new Vector2(Number(words[1]), Number(words[2])), Number(words[3]));
				break;
			case "screen":
				foreach(GUIItem item in GUI.lastFrame)
				{
					output.WriteLine(item);
				}
				break;
			case "objects":
				foreach(GameObject g in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)).Where(g => g.name.StartsWith(rest)))
				{
					TextMesh text = g.GetComponent<TextMesh>();
					output.WriteLine(g.name + " " + g.transform.position + (text != null ? " \"" + text.text + "\"" : string.Empty));
				}
				break;
			case "camera":
				Camera camera = GameObject.Find("Main Camera").camera;
				output.WriteLine("camera " + camera.transform.position + " size " + camera.orthographicSize.ToString("F1"));
				break;
			case "prefs":
				foreach(var pair in PlayerPrefs.All())
				{
					output.WriteLine(pair.Key + " = " + pair.Value);
				}
				break;
			default:
				output.WriteLine("unknown command: " + line);
				break;
		}
	}

	/// <summary>click TEXT: the centre of the last frame's item with that text or texture name; click X Y: that point.</summary>
	void Click(string[] words)
	{
		float x, y;
		if(words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
			&& float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
		{
			GUI.clickPoint = new Vector2(x, y);
		}
		else
		{
			string text = string.Join(" ", words.Skip(1));
			GUIItem item = GUI.lastFrame.FirstOrDefault(i => i.text == text);
			if(item == null)
			{
				output.WriteLine("nothing to click: " + text);
				return;
			}
			GUI.clickPoint = item.rect.center;
		}
		// The frame of the click, then one that draws what it opened.
		Frames(2);
	}

	static Touch Finger(Vector2 position, Vector2 delta, TouchPhase phase)
	{
		return new Touch { position = position, deltaPosition = delta, deltaTime = Engine.FrameTime, phase = phase };
	}

	const int moveFrames = 5;

	/// <summary>One finger from the start point (bottom-left origin) by the vector, over a few frames.</summary>
	void Drag(Vector2 start, Vector2 vector)
	{
		Vector2 step = vector / moveFrames;
		Input.SetTouches(Finger(start, new Vector2(0f, 0f), TouchPhase.Began));
		Frames(1);
		for(int i = 1; i <= moveFrames; i++)
		{
			Input.SetTouches(Finger(start + step * i, step, i < moveFrames ? TouchPhase.Moved : TouchPhase.Ended));
			Frames(1);
		}
	}

	/// <summary>Two fingers about the point, their distance changing by the factor over a few frames.</summary>
	void Pinch(Vector2 centre, float factor)
	{
		const float half = 50f;
		for(int i = 0; i <= moveFrames; i++)
		{
			float spread = half * (1f + (factor - 1f) * i / moveFrames);
			TouchPhase phase = i == 0 ? TouchPhase.Began : (i < moveFrames ? TouchPhase.Moved : TouchPhase.Ended);
			Input.SetTouches(
				Finger(centre - new Vector2(spread, 0f), new Vector2(0f, 0f), phase),
				Finger(centre + new Vector2(spread, 0f), new Vector2(0f, 0f), phase));
			Frames(1);
		}
	}
}
