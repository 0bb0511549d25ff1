// Stands in for the Unity engine: plain physics (box colliders, contacts and rays; no gravity or forces move anything) and cameras.
// Screen to world: a camera's ray starts at its position, moved along its right and up axes by one unit for
// every 100 pixels from the centre of an 800 x 600 screen, and goes along its forward axis; WorldToScreenPoint is the inverse.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool isTrigger;
		public bool enabled = true;
	}

	/// <summary>A box of <c>size</c> around the object's position, not turned with it.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		internal Vector3 Min { get { return transform.position - size / 2; } }
		internal Vector3 Max { get { return transform.position + size / 2; } }
	}

	public enum RigidbodyConstraints { None = 0, FreezeRotation = 112, FreezeAll = 126 }
	public enum ForceMode { Force, Impulse }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;
		public RigidbodyConstraints constraints;
		/// <summary>
		/// Adds the force straight to the velocity, whatever the mode, with no mass or time step.
		/// Unity divides by mass and, for Force, also multiplies by the step time.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { velocity = velocity + force; }
		/// <summary>
		/// Moves the transform at once. Unity's Rigidbody moves to the position during the next
		/// physics step.
		/// </summary>
		public void MovePosition(Vector3 position) { transform.position = position; }
	}

	public class Collision
	{
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point, normal;
		public float distance;
	}

	public struct LayerMask
	{
		/// <summary>The project's layer names, by number.</summary>
		public static string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		int value;
		public static int NameToLayer(string name) { return Array.IndexOf(names, name); }
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		internal static Dictionary<(BoxCollider, BoxCollider), bool> contacts = new Dictionary<(BoxCollider, BoxCollider), bool>();

		static IEnumerable<BoxCollider> Active() { return Object.FindObjectsOfType<BoxCollider>().Where(c => c.enabled); }

		static Rigidbody Body(Collider c)
		{
			for (Transform t = c.transform; t != null; t = t.parent)
				if (t.GetComponent<Rigidbody>() != null) return t.GetComponent<Rigidbody>();
			return null;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, ~(1 << 2));
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit { distance = float.PositiveInfinity };
			foreach (BoxCollider box in Active().Where(b => (layerMask & (1 << b.gameObject.layer)) != 0))
			{
				float near = float.NegativeInfinity, far = float.PositiveInfinity;
				Vector3 normal = Vector3.zero;
				float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
				float[] min = { box.Min.x, box.Min.y, box.Min.z }, max = { box.Max.x, box.Max.y, box.Max.z };
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					if (Math.Abs(d[i]) < 1e-6f) { miss = o[i] < min[i] || o[i] > max[i]; continue; }
					float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
					if (Math.Min(t1, t2) > near)
					{
						near = Math.Min(t1, t2);
						float[] n = new float[3];
						n[i] = d[i] > 0 ? -1 : 1;
						normal = new Vector3(n[0], n[1], n[2]);
					}
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (miss || near < 0 || near > far || near > maxDistance || near >= hitInfo.distance) continue;
				hitInfo = new RaycastHit { collider = box, distance = near, normal = normal, point = ray.origin + ray.direction * near };
			}
			return hitInfo.collider != null;
		}

		/// <summary>One physics step: sends the trigger and collision messages of the boxes that touch.</summary>
		internal static void Simulate()
		{
			List<BoxCollider> boxes = Active().ToList();
			Dictionary<(BoxCollider, BoxCollider), bool> now = new Dictionary<(BoxCollider, BoxCollider), bool>();
			for (int i = 0; i < boxes.Count; i++)
				for (int j = i + 1; j < boxes.Count; j++)
				{
					BoxCollider a = boxes[i], b = boxes[j];
					Rigidbody ra = Body(a), rb = Body(b);
					if ((ra == null && rb == null) || ra == rb) continue;
					if (a.Min.x > b.Max.x || b.Min.x > a.Max.x || a.Min.y > b.Max.y || b.Min.y > a.Max.y || a.Min.z > b.Max.z || b.Min.z > a.Max.z) continue;
					bool trigger;
					if (!contacts.TryGetValue((a, b), out trigger)) trigger = a.isTrigger || b.isTrigger;
					now[(a, b)] = trigger;
					if (contacts.ContainsKey((a, b)))
					{
						// Touching triggers get no stay message here, whereas Unity sends
						// OnTriggerStay on each step.
						if (!trigger) Message(a, b, "OnCollisionStay", false);
					}
					else Message(a, b, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger);
				}
			foreach (KeyValuePair<(BoxCollider, BoxCollider), bool> gone in contacts.Where(c => !now.ContainsKey(c.Key)).ToList())
				if (gone.Key.Item1 != null && gone.Key.Item2 != null)
					Message(gone.Key.Item1, gone.Key.Item2, gone.Value ? "OnTriggerExit" : "OnCollisionExit", gone.Value);
			contacts = now;
		}

		static void Message(Collider a, Collider b, string message, bool trigger)
		{
			foreach (MonoBehaviour mb in a.gameObject.components.OfType<MonoBehaviour>().ToList())
				Engine.Send(mb, message, trigger ? (object)b : new Collision { collider = b });
			foreach (MonoBehaviour mb in b.gameObject.components.OfType<MonoBehaviour>().ToList())
				Engine.Send(mb, message, trigger ? (object)a : new Collision { collider = a });
		}
	}

	public class Camera : Behaviour
	{
		public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); } }

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(transform.position + transform.right * ((position.x - 400) / 100) + transform.up * ((position.y - 300) / 100), transform.forward);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 d = position - transform.position;
			return new Vector3(400 + 100 * Vector3.Dot(d, transform.right), 300 + 100 * Vector3.Dot(d, transform.up), Vector3.Dot(d, transform.forward));
		}
	}
}
