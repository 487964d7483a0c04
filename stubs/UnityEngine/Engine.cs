// Stand-in for the Unity 4 engine (UnityEngine): the frame loop that the host drives, scene loading through
// scene builders that the host registers, and Time, Screen, Input, Application, PlayerPrefs, Resources, Debug.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The host's side of the engine: it registers scenes and prefabs and runs the frames.</summary>
	public static class Engine
	{
		public const float FrameTime = 0.02f;

		static readonly Dictionary<int, string> sceneNames = new Dictionary<int, string>();
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		internal static string requestedScene;

		public static string loadedScene { get; private set; }

		public static void RegisterScene(int index, string name, Action build)
		{
			sceneNames[index] = name;
			sceneBuilders[name] = build;
		}

		/// <summary>Takes the object out of the scene and serves it as an asset from Resources.Load.</summary>
		public static void RegisterPrefab(string path, GameObject prefab)
		{
			prefab.RemoveFromScene();
			prefabs[path] = prefab;
		}

		internal static string SceneName(int index) { return sceneNames[index]; }

		/// <summary>Empties the scene and builds the named one.</summary>
		public static void LoadScene(string name)
		{
			requestedScene = null;
			foreach(GameObject g in Scene.objects.ToArray())
			{
				g.inScene = false;
			}
			Scene.objects.Clear();
			Scene.pendingAwake.Clear();
			loadedScene = name;
			sceneBuilders[name]();
		}

		/// <summary>One frame of FrameTime: Awake, Start, physics, Update, LateUpdate, OnGUI, then a requested scene load.</summary>
		public static void Frame()
		{
			Time.frameCount++;
			// Every frame lasts FrameTime times timeScale, so a timeScale of 0.5 gives a deltaTime
			// of 0.01; Unity measures the real frame time.
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			while(Scene.pendingAwake.Any(c => c.gameObject.activeInHierarchy))
			{
				foreach(Component c in Scene.pendingAwake.Where(c => c.gameObject.activeInHierarchy).ToArray())
				{
					Scene.pendingAwake.Remove(c);
					c.awoken = true;
					Scene.Invoke(c, "Awake", null);
				}
			}
			foreach(Component c in Scene.Live())
			{
				if(!c.started)
				{
					c.started = true;
					Scene.Invoke(c, "Start", null);
				}
			}
			if(Time.timeScale > 0f)
			{
				List<Collider> colliders = Scene.Colliders().ToList();
				foreach(Rigidbody body in Scene.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody>()).ToArray())
				{
					body.Step(Time.deltaTime, colliders);
				}
			}
			foreach(string method in new[] { "Update", "LateUpdate" })
			{
				foreach(Component c in Scene.Live())
				{
					if(c.started)
					{
						Scene.Invoke(c, method, null);
					}
				}
			}
			GUI.BeginFrame();
			foreach(Component c in Scene.Live())
			{
				Scene.Invoke(c, "OnGUI", null);
			}
			GUI.EndFrame();
			Input.Clear();
			if(requestedScene != null)
			{
				LoadScene(requestedScene);
			}
		}

		/// <summary>Clears the scene, the registrations, time, input and PlayerPrefs.</summary>
		public static void Reset()
		{
			Scene.objects.Clear();
			Scene.pendingAwake.Clear();
			sceneNames.Clear();
			sceneBuilders.Clear();
			prefabs.Clear();
			Resources.placeholders.Clear();
			requestedScene = loadedScene = null;
			Time.time = Time.deltaTime = 0f;
			Time.timeScale = 1f;
			Time.frameCount = 0;
			Random.seed = 0;
			Input.Clear();
			PlayerPrefs.DeleteAll();
			Application.isQuitRequested = false;
		}
	}

	internal static class Scene
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> pendingAwake = new List<Component>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		/// <summary>The awoken components of active objects, enabled behaviours only.</summary>
		internal static Component[] Live()
		{
			return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components)
				.Where(c => c.awoken && (!(c is Behaviour) || ((Behaviour)c).enabled)).ToArray();
		}

		internal static IEnumerable<Collider> Colliders()
		{
			return objects.SelectMany(g => g.GetComponents<Collider>()).Where(c => c.Active);
		}

		/// <summary>Calls a lifecycle or message method, private ones included; an exception is logged as Unity does.</summary>
		internal static void Invoke(Component component, string name, object value)
		{
			// Disabled behaviours get no call here, messages included; Unity's SendMessage still
			// reaches a disabled script on an active object.
			if(!component.gameObject.activeInHierarchy || (component is Behaviour && !((Behaviour)component).enabled))
			{
				return;
			}
			Type type = component.GetType();
			string key = type.FullName + "." + name;
			MethodInfo method;
			if(!methods.TryGetValue(key, out method))
			{
				method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
				methods[key] = method;
			}
			// A method that the component lacks is skipped in silence; Unity's SendMessage with
			// its default options logs an error when nothing receives it.
			if(method == null)
			{
				return;
			}
			try
			{
				method.Invoke(component, method.GetParameters().Length == 1 ? new[] { value } : null);
			}
			catch(TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1f;
		public static int frameCount { get; internal set; }
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed size; Unity reports the real display or window.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
		public static int sleepTimeout;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public enum RuntimePlatform { LinuxPlayer, Android }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

		public static bool isQuitRequested { get; internal set; }

		public static void LoadLevel(int index) { Engine.requestedScene = Engine.SceneName(index); }
		public static void LoadLevel(string name) { Engine.requestedScene = name; }
		/// <summary>
		/// Only raises a flag for the host; Unity's Quit closes the player.
		/// </summary>
		public static void Quit() { isQuitRequested = true; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public TouchPhase phase;
	}

	public enum KeyCode { None, Escape }

	/// <summary>The host sets the touches and keys of the next frame; they are cleared after it.</summary>
	public static class Input
	{
		static Touch[] current = new Touch[0];
		static KeyCode keyDown;

		public static Touch[] touches { get { return current; } }
		public static int touchCount { get { return current.Length; } }
		public static Touch GetTouch(int index) { return current[index]; }
		/// <summary>
		/// Only one key per frame can be down here; Unity reports each key pressed in the frame.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return key == keyDown; }

		public static void SetTouches(params Touch[] frameTouches) { current = frameTouches; }
		public static void SetKeyDown(KeyCode key) { keyDown = key; }

		internal static void Clear()
		{
			current = new Touch[0];
			keyDown = KeyCode.None;
			GUI.clickPoint = null;
		}
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live in memory only; Unity keeps PlayerPrefs on disk.
		/// </summary>
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteAll() { values.Clear(); }

		public static int GetInt(string key) { return Get(key, 0); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static string GetString(string key) { return Get(key, string.Empty); }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }

		static T Get<T>(string key, T fallback)
		{
			object value;
			return values.TryGetValue(key, out value) && value is T ? (T)value : fallback;
		}

		/// <summary>Every key and value, for the host to print.</summary>
		public static IEnumerable<KeyValuePair<string, object>> All() { return values.OrderBy(p => p.Key); }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, GameObject> placeholders = new Dictionary<string, GameObject>();

		/// <summary>The prefab that the host registered under the path, else a blank placeholder named after its last part.</summary>
		public static Object Load(string path)
		{
			GameObject prefab;
			if(Engine.prefabs.TryGetValue(path, out prefab) || placeholders.TryGetValue(path, out prefab))
			{
				return prefab;
			}
			// An unknown path gives a blank object, cached per path; Unity's Resources.Load gives
			// null.
			prefab = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			prefab.RemoveFromScene();
			placeholders[path] = prefab;
			return prefab;
		}
	}

	public static class Debug
	{
		public static void LogException(Exception e) { Console.Error.WriteLine(e); }
	}
}
