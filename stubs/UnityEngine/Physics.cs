// Engine stand-in (not Unity): plain physics. A rigidbody moves by its velocity each fixed step;
// colliders overlap by the bounds of their scaled, rotated shape; overlaps send trigger and
// collision messages to both sides, and a rigidbody bounces off a solid collider.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 min, max;
		public bool Intersects(Bounds b) {
			return min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
		}
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody r = t.gameObject.rigidbody;
					if (r != null) return r;
				}
				return null;
			}
		}
		// The world box around the shape.
		public abstract Bounds bounds { get; }
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		// From the corners of its scaled, rotated local box.
		public override Bounds bounds {
			get {
				Vector3 half = size * 0.5f, lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = -lo;
				for (int i = 0; i < 8; i++) {
					Vector3 corner = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
					Vector3 w = transform.rotation * Vector3.Scale(transform.lossyScale, center + corner) + transform.position;
					for (int k = 0; k < 3; k++) { lo[k] = Math.Min(lo[k], w[k]); hi[k] = Math.Max(hi[k], w[k]); }
				}
				return new Bounds { min = lo, max = hi };
			}
		}
	}

	public sealed class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		// A sphere's box does not turn with it: the scaled radius around its world centre.
		public override Bounds bounds {
			get {
				Vector3 s = transform.lossyScale, c = transform.rotation * Vector3.Scale(s, center) + transform.position;
				Vector3 r = Vector3.one * (radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))));
				return new Bounds { min = c - r, max = c + r };
			}
		}
	}

	public sealed class Rigidbody : Component
	{
		public Vector3 velocity = Vector3.zero;
		public Vector3 angularVelocity = Vector3.zero;
		public float mass = 1f;
		public void AddForce(Vector3 argForce) { velocity += argForce * (Physics.fixedStep / mass); }
		public void AddTorque(Vector3 argTorque) {
			angularVelocity += argTorque * (Physics.fixedStep / mass);
			if (angularVelocity.magnitude > 7f) angularVelocity = angularVelocity.normalized * 7f;
		}
	}

	public class Collision
	{
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}

	public static class Physics
	{
		internal const float fixedStep = Runtime.fixedStep;
		static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

		static List<Collider> Colliders() {
			List<Collider> all = new List<Collider>();
			foreach (GameObject go in Runtime.objects) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components) {
					Collider col = c as Collider;
					if (col != null && col.enabled) all.Add(col);
				}
			}
			return all;
		}

		public static Collider[] OverlapSphere(Vector3 argPosition, float argRadius) {
			List<Collider> hits = new List<Collider>();
			foreach (Collider c in Colliders()) {
				Bounds b = c.bounds;
				float d = 0;
				for (int k = 0; k < 3; k++) {
					// The distance is taken to the collider's world box, so a point near a box
					// corner, or outside a sphere but inside its box, still counts as a hit here,
					// unlike Unity, which tests the collider's real shape.
					float v = Math.Max(b.min[k] - argPosition[k], Math.Max(0, argPosition[k] - b.max[k]));
					d += v * v;
				}
				if (d <= argRadius * argRadius) hits.Add(c);
			}
			return hits.ToArray();
		}

		internal static void Step(float argStep) {
			List<Collider> all = Colliders();
			foreach (GameObject go in Runtime.objects.ToArray()) {
				Rigidbody r = go.activeInHierarchy ? go.rigidbody : null;
				if (r == null) continue;
				// Only velocity moves the body: no gravity is applied in this stub, unlike Unity,
				// where a rigidbody with its default useGravity of true falls each fixed step.
				go.transform.position += r.velocity * argStep;
				if (r.angularVelocity.magnitude > 0) {
					go.transform.rotation = Quaternion.AngleAxis(r.angularVelocity.magnitude * argStep / Mathf.Deg2Rad, r.angularVelocity) * go.transform.rotation;
				}
			}
			Dictionary<Collider, Bounds> bounds = new Dictionary<Collider, Bounds>();
			foreach (Collider c in all) bounds[c] = c.bounds;
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < all.Count; i++) {
				for (int j = i + 1; j < all.Count; j++) {
					Collider a = all[i], b = all[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if ((ra == null && rb == null) || ra == rb || !bounds[a].Intersects(bounds[b])) continue;
					KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(a, b);
					now.Add(pair);
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger) {
						Bounce(ra, bounds[a], bounds[b]);
						Bounce(rb, bounds[b], bounds[a]);
					}
					if (!touching.Contains(pair)) Tell(a, b, trigger ? "OnTriggerEnter" : "OnCollisionEnter");
				}
			}
			foreach (KeyValuePair<Collider, Collider> pair in touching) {
				if (!now.Contains(pair) && pair.Key && pair.Value && pair.Key.gameObject.activeInHierarchy && pair.Value.gameObject.activeInHierarchy) {
					Tell(pair.Key, pair.Value, pair.Key.isTrigger || pair.Value.isTrigger ? "OnTriggerExit" : "OnCollisionExit");
				}
			}
			touching = now;
		}

		// Reverses the velocity along the axis of least overlap, so that it points away from the other.
		static void Bounce(Rigidbody argBody, Bounds argMine, Bounds argOther) {
			if (argBody == null) return;
			int axis = 0;
			float least = float.MaxValue;
			for (int k = 0; k < 3; k++) {
				float overlap = Math.Min(argMine.max[k], argOther.max[k]) - Math.Max(argMine.min[k], argOther.min[k]);
				if (overlap < least) { least = overlap; axis = k; }
			}
			float away = (argMine.min[axis] + argMine.max[axis]) - (argOther.min[axis] + argOther.max[axis]);
			Vector3 v = argBody.velocity;
			if (v[axis] * away < 0 || (away == 0 && v[axis] != 0)) {
				v[axis] = -v[axis];
				argBody.velocity = v;
			}
		}

		static void Tell(Collider argA, Collider argB, string argMessage) {
			bool trigger = argMessage.StartsWith("OnTrigger");
			Runtime.Send(argA.gameObject, argMessage, trigger ? (object)argB : new Collision { collider = argB });
			if (argB && argA) Runtime.Send(argB.gameObject, argMessage, trigger ? (object)argA : new Collision { collider = argA });
		}
	}
}
