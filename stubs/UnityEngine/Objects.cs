// Stand-in for the Unity 4 engine (UnityEngine): objects, components and transforms of the one open scene.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; } = string.Empty;

		/// <summary>A deep copy of a GameObject, its children and components, added to the scene.</summary>
		public static Object Instantiate(Object original)
		{
			GameObject source = original as GameObject;
			if(source == null)
			{
				// Unity also clones a Component, with its whole GameObject, and returns the copied
				// component; here only a GameObject is accepted.
				throw new ArgumentException("Only GameObjects are instantiated here");
			}
			GameObject copy = source.CopyInto(null);
			copy.name = source.name + "(Clone)";
			return copy;
		}

		/// <summary>The active GameObjects of the scene; the host and tests ask for no other type.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			return Scene.objects.Where(g => g.activeInHierarchy).ToArray();
		}

		public static void Destroy(Object obj)
		{
			// A Component passed here is left alone, and a GameObject leaves the scene at once;
			// Unity removes either one, after the current Update loop.
			GameObject g = obj as GameObject;
			if(g != null)
			{
				g.transform.parent = null;
				g.RemoveFromScene();
			}
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool inScene;
		bool active = true;

		public string tag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			AddComponent<Transform>();
			inScene = true;
			Scene.objects.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// No OnEnable or OnDisable is sent; Unity sends them when the activation changes.
		/// </summary>
		public void SetActive(bool value) { active = value; }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			Attach(component);
			return component;
		}

		void Attach(Component component)
		{
			component.gameObject = this;
			components.Add(component);
			if(inScene)
			{
				Scene.pendingAwake.Add(component);
			}
		}

		public T GetComponent<T>() where T : class
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T[] GetComponents<T>() where T : class
		{
			return components.OfType<T>().ToArray();
		}

		public T GetComponentInChildren<T>() where T : class
		{
			T own = GetComponent<T>();
			if(own != null)
			{
				return own;
			}
			foreach(Transform child in transform.children)
			{
				T found = child.gameObject.GetComponentInChildren<T>();
				if(found != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>Calls the named method on every component of this object that has it.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			foreach(Component component in components.ToArray())
			{
				Scene.Invoke(component, methodName, value);
			}
		}

		public static GameObject Find(string name)
		{
			return Scene.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Scene.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}

		internal GameObject CopyInto(Transform parent)
		{
			GameObject copy = new GameObject(name);
			copy.tag = tag;
			copy.active = active;
			copy.transform.parent = parent;
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localRotation = transform.localRotation;
			copy.transform.localScale = transform.localScale;
			foreach(Component component in components.Skip(1))
			{
				copy.Attach(component.Copy());
			}
			foreach(Transform child in transform.children.ToArray())
			{
				child.gameObject.CopyInto(copy.transform);
			}
			return copy;
		}

		/// <summary>Takes this object and its children out of the scene, as a prefab asset or a destroyed object.</summary>
		internal void RemoveFromScene()
		{
			inScene = false;
			Scene.objects.Remove(this);
			Scene.pendingAwake.RemoveAll(c => c.gameObject == this);
			foreach(Transform child in transform.children)
			{
				child.gameObject.RemoveFromScene();
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }
		public new string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public Renderer renderer { get { return gameObject.renderer; } }
		public Collider collider { get { return gameObject.collider; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public Camera camera { get { return gameObject.camera; } }
		public AudioSource audio { get { return gameObject.audio; } }

		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }

		internal bool awoken, started;

		internal virtual Component Copy()
		{
			// A shallow copy: fields that point into the original's hierarchy keep pointing there,
			// whereas Unity's Instantiate points them at the clone.
			Component copy = (Component)MemberwiseClone();
			copy.awoken = copy.started = false;
			return copy;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
	}

	public class Transform : Component
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		/// <summary>Setting the parent keeps the local values.</summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if(parentTransform != null)
				{
					parentTransform.children.Remove(this);
				}
				// Unity's parent setter keeps the world position, rotation and scale instead.
				parentTransform = value;
				if(value != null)
				{
					value.children.Add(this);
				}
			}
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		public Quaternion rotation
		{
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
		}

		public Vector3 lossyScale
		{
			get { return parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale); }
		}

		public Vector3 position
		{
			get { return parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition); }
			set
			{
				if(parent == null)
				{
					localPosition = value;
					return;
				}
				Vector3 local = Quaternion.Inverse(parent.rotation) * (value - parent.position);
				Vector3 scale = parent.lossyScale;
				localPosition = new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
			}
		}
	}
}
