// The host's scenes: "menu" (0) and "game" (1) and the prefabs that the game loads, built from the engine
// stand-in's types. Textures are blank placeholders named after their fields.
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	/// <summary>Where the gilli rests and the striker stands; the camera's start focus is beside it.</summary>
	public static readonly Vector3 battingPoint = new Vector3(-96f, 0.2f, -82f);

	public static void Register()
	{
		Engine.RegisterScene(0, "menu", BuildMenu);
		Engine.RegisterScene(1, "game", BuildGame);
		Engine.RegisterPrefab("Prefabs/African", African());
		Engine.RegisterPrefab("Prefabs/ScoreCallout", ScoreCallout());
	}

	static GameObject Make(string name, Vector3 position, Vector3 scale, Transform parent = null)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
		g.transform.localPosition = position;
		g.transform.localScale = scale;
		return g;
	}

	static Collider Box(GameObject g, bool isTrigger, string tag = "Untagged")
	{
		g.tag = tag;
		Collider c = g.AddComponent<Collider>();
		c.isTrigger = isTrigger;
		return c;
	}

	/// <summary>Gives every public texture field a blank texture of its name and every skin field a default skin.</summary>
	static T Fill<T>(T script)
	{
		foreach(FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if(typeof(Texture).IsAssignableFrom(field.FieldType))
			{
				Texture2D texture = new Texture2D(1, 1);
				texture.name = field.Name;
				field.SetValue(script, texture);
			}
			else if(field.FieldType == typeof(GUISkin))
			{
				field.SetValue(script, new GUISkin());
			}
		}
		return script;
	}

	static void BuildMenu()
	{
		GameObject main = new GameObject("Main");
		main.AddComponent<AudioSource>();
		Fill(main.AddComponent<Main>());
	}

	static void BuildGame()
	{
		GameObject ground = Make("Ground", Vector3.zero, new Vector3(500f, 0.1f, 500f));
		ground.AddComponent<Renderer>();
		GameObject bgGround = Make("BGGround", new Vector3(0f, -50f, 0f), new Vector3(4000f, 100f, 4000f));
		Box(bgGround, false, "Ground");
		// Solid just below the ground's top, so a predicted flight that steps through the top still meets a box.
		GameObject panArea = Make("PanArea", new Vector3(0f, -1f, 0f), new Vector3(4000f, 1f, 4000f));
		Box(panArea, false);

		GameObject game = new GameObject("Game");
		GameOrganizer organizer = game.AddComponent<GameOrganizer>();

		// The camera looks down at 40 degrees; 190 units behind the ground point at the screen centre.
		GameObject mainCamera = Make("Main Camera", new Vector3(-96f, 159.4f, -272f), Vector3.one);
		mainCamera.tag = "MainCamera";
		mainCamera.transform.localRotation = Quaternion.Euler(40f, 0f, 0f);
		mainCamera.AddComponent<Camera>().orthographicSize = 40f;
		CameraControl cameraControl = mainCamera.AddComponent<CameraControl>();
		for(int i = 0; i < 5; i++)
		{
			mainCamera.AddComponent<AudioSource>();
		}
		new GameObject("CopyCamera").AddComponent<Camera>();

		organizer.ground = ground;
		organizer.gridVisualizer = (GameObject)Resources.Load("Prefabs/GridCell");
		organizer.mainCamera = mainCamera;
		organizer.gridCount = new Vector2(60f, 60f);
		organizer.isDebugging = false;
		cameraControl.game = game;
		cameraControl.panArea = panArea;

		GameObject tapBase = Make("Base", new Vector3(-100f, 0.05f, -86f), new Vector3(6f, 0.1f, 6f));
		tapBase.AddComponent<Renderer>();
		Box(tapBase, true);
		TapBase tap = tapBase.AddComponent<TapBase>();

		GameObject gilli = Make("Gilli", battingPoint, new Vector3(1.2f, 0.4f, 0.4f));
		gilli.AddComponent<Rigidbody>();
		gilli.AddComponent<Renderer>();
		Box(gilli, false);
		gilli.AddComponent<Strike>();

		GameObject player = Make("Player", battingPoint + new Vector3(-2f, 1f, 0f), Vector3.one);
		Make("PlayerAnimation", Vector3.zero, Vector3.one, player.transform).AddComponent<GAFMovieClip>();
		Make("Danda", Vector3.zero, Vector3.one, player.transform).AddComponent<DandaScript>().gameObject.AddComponent<Renderer>();
		Make("Shirt", Vector3.zero, Vector3.one, player.transform).AddComponent<BoyShirt>().gameObject.AddComponent<Renderer>();
		player.AddComponent<AdjRenderQueue>().renderQueueVariation = 100;
		GilliPlayer gilliPlayer = Fill(player.AddComponent<GilliPlayer>());
		player.AddComponent<SwipeDetector>();
		gilliPlayer.game = game;
		gilliPlayer.mainCamera = mainCamera;
		gilliPlayer.startButton = tapBase;
		gilliPlayer.gilli = gilli;
		tap.Player = player;

		// Pigeons sit just ahead of the striker, toward the field; a shot there crosses their area.
		Make("PegionAnim", new Vector3(-80f, 5f, -68f), Vector3.one).AddComponent<GAFMovieClip>();
		Box(Make("PegionArea", new Vector3(-77f, 50f, -66f), new Vector3(20f, 100f, 20f)), true);

		// Behind the striker a wall that is out on touch; far past the field the boundary.
		Box(Make("Wall", new Vector3(-108f, 25f, -82f), new Vector3(4f, 50f, 200f)), false, "OutOnTouch");
		Box(Make("Boundary", new Vector3(260f, 50f, 0f), new Vector3(4f, 100f, 800f)), false, "Boundary");

		GameObject blockers = new GameObject("BlockerSet");
		Box(Make("Blocker1", new Vector3(0f, 50f, 600f), new Vector3(1200f, 100f, 4f), blockers.transform), false, "Blocker");
		Box(Make("Blocker2", new Vector3(0f, 50f, -600f), new Vector3(1200f, 100f, 4f), blockers.transform), false, "Blocker");

		GameObject loop = new GameObject("LoopAnimation");
		loop.tag = "LoopAnimation";
		loop.AddComponent<GAFMovieClip>();
	}

	/// <summary>A fielder: 0 idle clip, 1 catch clip, 2 catch area, 3 the trigger that catches.</summary>
	static GameObject African()
	{
		GameObject african = new GameObject("African");
		african.tag = "OpponentPlayer";
		Make("Idle", Vector3.zero, Vector3.one, african.transform).AddComponent<GAFMovieClip>();
		Make("Catch", Vector3.zero, Vector3.one, african.transform).AddComponent<GAFMovieClip>();
		Make("CatchArea", Vector3.zero, new Vector3(25f, 1f, 25f), african.transform).tag = "CatchArea";
		GameObject hands = Make("Hands", Vector3.zero, new Vector3(4f, 4f, 4f), african.transform);
		Box(hands, true, "CatchArea");
		hands.AddComponent<GilliOpponent>();
		return african;
	}

	static GameObject ScoreCallout()
	{
		GameObject callout = new GameObject("ScoreCallout");
		TextMesh text = Make("DistanceDisplay", Vector3.zero, Vector3.one, callout.transform).AddComponent<TextMesh>();
		text.font = new Font();
		return callout;
	}
}
