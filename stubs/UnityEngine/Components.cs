// Stand-in for the Unity 4 engine (UnityEngine): renderers, text, sound, textures, the orthographic camera
// and the plain box physics. Nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Material
	{
		public int renderQueue = 2000;
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Color GetColor(string propertyName)
		{
			Color c;
			return colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		public void SetColor(string propertyName, Color c) { colors[propertyName] = c; }

		internal Material Copy()
		{
			Material copy = new Material();
			copy.renderQueue = renderQueue;
			foreach(KeyValuePair<string, Color> pair in colors)
			{
				copy.colors[pair.Key] = pair.Value;
			}
			return copy;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
		public int sortingOrder;
		public int sortingLayerID;

		internal override Component Copy()
		{
			Renderer copy = (Renderer)base.Copy();
			copy.material = material.Copy();
			return copy;
		}
	}

	public class SpriteRenderer : Renderer
	{
	}

	public class Font : Object
	{
		public Material material = new Material();
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
		public Font font;
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1f;
		public bool mute;
		public bool isPlaying { get; private set; }

		/// <summary>
		/// Unity's isPlaying turns false when the clip ends; here it stays true until Pause or
		/// Stop.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>Reads the size from a PNG's header; other bytes leave the texture as it is.</summary>
		public bool LoadImage(byte[] data)
		{
			// Unity decodes PNG or JPG pixels; this stub reads only a PNG header's size, and JPG
			// data gives false.
			if(data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
			{
				return false;
			}
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}

		/// <summary>
		/// Unity stores the pixel and Apply uploads it; here both do nothing.
		/// </summary>
		public void SetPixel(int x, int y, Color color) { }
		public void Apply() { }
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
	}

	public class Collision
	{
		public Collider collider;
	}

	/// <summary>Orthographic: rays leave the screen point along the camera's forward axis.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float farClipPlane = 1000f;

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float unitsPerPixel = 2f * orthographicSize / Screen.height;
			Quaternion r = transform.rotation;
			return transform.position
				+ r * Vector3.right * ((position.x - Screen.width / 2f) * unitsPerPixel)
				+ r * Vector3.up * ((position.y - Screen.height / 2f) * unitsPerPixel)
				+ r * Vector3.forward * position.z;
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.rotation * Vector3.forward);
		}
	}

	/// <summary>An axis-aligned box from the transform's position and lossyScale.</summary>
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		internal bool Active { get { return enabled && gameObject.inScene && gameObject.activeInHierarchy; } }

		internal Vector3 Min(Vector3 at) { return at - Half; }
		internal Vector3 Max(Vector3 at) { return at + Half; }

		Vector3 Half
		{
			// Unlike a Unity box collider, this box ignores rotation and has no size or centre of
			// its own.
			get
			{
				Vector3 s = transform.lossyScale;
				return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) / 2f;
			}
		}

		internal bool Overlaps(Vector3 at, Collider other)
		{
			Vector3 aMin = Min(at), aMax = Max(at), bMin = other.Min(other.transform.position), bMax = other.Max(other.transform.position);
			return aMin.x < bMax.x && aMax.x > bMin.x && aMin.y < bMax.y && aMax.y > bMin.y && aMin.z < bMax.z && aMax.z > bMin.z;
		}

		/// <summary>Hits the box from outside only: a ray that starts inside does not hit it.</summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Vector3 min = Min(transform.position), max = Max(transform.position);
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
			float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { min.x, min.y, min.z };
			float[] hi = { max.x, max.y, max.z };
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			int axis = -1;
			float sign = 0f;
			for(int i = 0; i < 3; i++)
			{
				if(Math.Abs(d[i]) < 1e-9f)
				{
					if(o[i] <= lo[i] || o[i] >= hi[i])
					{
						return false;
					}
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
				if(near > enter)
				{
					enter = near;
					axis = i;
					sign = d[i] > 0 ? -1f : 1f;
				}
				exit = Math.Min(exit, far);
			}
			if(axis < 0 || enter < 0f || enter > exit || enter > maxDistance)
			{
				return false;
			}
			hitInfo.distance = enter;
			hitInfo.point = ray.origin + ray.direction * enter;
			hitInfo.normal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
			hitInfo.collider = this;
			return true;
		}
	}

	/// <summary>Mass 1; rotation and torque are not simulated.</summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		internal Vector3 force;
		internal readonly HashSet<Collider> contacts = new HashSet<Collider>();
		internal readonly HashSet<Collider> triggers = new HashSet<Collider>();

		public void AddForce(Vector3 f) { force += f; }
		/// <summary>
		/// Unity applies the torque; this stub ignores it.
		/// </summary>
		public void AddTorque(Vector3 torque) { }

		internal override Component Copy()
		{
			Rigidbody copy = new Rigidbody();
			copy.velocity = velocity;
			copy.mass = mass;
			return copy;
		}

		/// <summary>One fixed step: gravity and the added forces, the move, then trigger and solid contacts.</summary>
		internal void Step(float dt, List<Collider> colliders)
		{
			velocity += (Physics.gravity + force / mass) * dt;
			force = Vector3.zero;
			Vector3 previous = transform.position;
			transform.position = previous + velocity * dt;
			Collider own = collider;
			if(own == null || !own.Active)
			{
				return;
			}
			Collider[] solids = colliders.Where(c => c != own && !c.isTrigger && own.Overlaps(transform.position, c)).ToArray();
			if(solids.Length > 0)
			{
				// Unity keeps the body at the surface and lets it slide; here the whole move is
				// undone and all velocity dropped.
				transform.position = previous;
				velocity = Vector3.zero;
			}
			foreach(Collider solid in solids.Where(c => !contacts.Contains(c)).ToArray())
			{
				gameObject.SendMessage("OnCollisionEnter", new Collision { collider = solid });
				solid.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = own });
			}
			// Unlike Unity, no stay or exit messages are sent; only new overlaps raise Enter.
			contacts.Clear();
			contacts.UnionWith(solids);
			Collider[] inside = colliders.Where(c => c != own && c.isTrigger && own.Overlaps(transform.position, c)).ToArray();
			foreach(Collider trigger in inside.Where(c => !triggers.Contains(c)).ToArray())
			{
				gameObject.SendMessage("OnTriggerEnter", trigger);
				trigger.gameObject.SendMessage("OnTriggerEnter", own);
			}
			triggers.Clear();
			triggers.UnionWith(inside);
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		/// <summary>The nearest solid box along the ray; triggers are not hit.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			Ray ray = new Ray(origin, direction);
			foreach(Collider c in Scene.Colliders())
			{
				RaycastHit hit;
				// Unity's Physics.Raycast by default also hits triggers; here they are skipped.
				if(!c.isTrigger && c.Raycast(ray, out hit, maxDistance) && (!found || hit.distance < hitInfo.distance))
				{
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}
	}
}
