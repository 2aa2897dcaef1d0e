/*
 * Stand-in for the Unity engine's physics: no collision response and no rotation dynamics. Each
 * collider is a box (its center and size, 1 by default, in its transform's space) with world
 * bounds. A Rigidbody moves its transform by its velocity each fixed step, pushed or braked by its
 * wheel colliders' torque; a body on wheels also falls under gravity until a wheel meets ground.
 * After the step, colliders of a rigidbody that newly overlap another collider send OnTriggerEnter
 * (either is a trigger) or OnCollisionEnter (one body is not kinematic) to both objects and their
 * rigidbodies' objects. Queries answer from the same boxes with the layer mask; like the engine's,
 * they pass over a collider that the ray or box starts in.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Impulse, VelocityChange }
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
	public enum RigidbodyInterpolation { None, Interpolate }
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112
	}

	public class Rigidbody : Behaviour
	{
		public Vector3 velocity, centerOfMass;
		public float mass = 1f, drag;
		public bool isKinematic;
		public RigidbodyConstraints constraints;
		public RigidbodyInterpolation interpolation;

		public bool freezeRotation
		{
			get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
			set { constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation; }
		}

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			switch (mode) {
				case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / mass); break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { AddForce(force, mode); }

		internal void Step(float dt)
		{
			if (isKinematic) return;
			var wheels = GetComponentsInChildren<WheelCollider>().Where(w => w.enabled && w.attachedRigidbody == this).ToArray();
			foreach (var wheel in wheels) wheel.Drive(this, dt);
			velocity *= Mathf.Clamp01(1f - drag * dt);
			if (wheels.Length > 0) velocity += new Vector3(0f, -9.81f, 0f) * dt;
			transform.position += velocity * dt;
			// A wheel whose ground lies nearer than its radius lifts the body onto it.
			float lift = 0f;
			foreach (var wheel in wheels) {
				if (wheel.GetGroundHit(out var hit)) lift = Mathf.Max(lift, wheel.radius - Vector3.Distance(wheel.transform.position, hit.point));
			}
			if (lift > 0f) {
				transform.position += Vector3.up * lift;
				if (velocity.y < 0f) velocity.y = 0f;
			}
		}
	}

	public class PhysicMaterial : Object { }

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public PhysicMaterial material;
		/// <summary>The box in the transform's space; placeholder prefabs set them.</summary>
		internal Vector3 center, size = Vector3.one;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		/// <summary>The world-axis box around the collider's rotated, scaled box.</summary>
		public Bounds bounds
		{
			get {
				var m = transform.localToWorldMatrix;
				return new Bounds(m.MultiplyPoint(center), Physics.Extents(m, size * 0.5f) * 2f);
			}
		}
	}

	public class BoxCollider : Collider { }
	public class SphereCollider : Collider { }
	public class CapsuleCollider : Collider { }

	public struct WheelHit
	{
		public Collider collider;
		public Vector3 point, normal;
		public float sidewaysSlip;
	}

	public class WheelCollider : Collider
	{
		public float radius = 0.5f, mass = 20f, motorTorque, brakeTorque;

		/// <summary>Pushes the body along its forward by motorTorque / radius and brakes its forward speed toward 0.</summary>
		internal void Drive(Rigidbody body, float dt)
		{
			Vector3 forward = body.transform.forward;
			float scale = dt / radius / (body.mass + mass);
			float speed = Vector3.Dot(body.velocity, forward) + motorTorque * scale;
			float brake = Mathf.Min(Mathf.Abs(speed), brakeTorque * scale) * Math.Sign(speed);
			body.velocity += forward * (motorTorque * scale - brake);
		}

		/// <summary>Turns per minute of a wheel rolling at the forward speed of its rigidbody.</summary>
		public float rpm
		{
			get {
				var body = attachedRigidbody;
				return body ? Vector3.Dot(body.velocity, transform.forward) / (2f * Mathf.PI * radius) * 60f : 0f;
			}
		}

		public bool isGrounded { get { return GetGroundHit(out var _); } }

		/// <summary>The nearest solid collider, not of this wheel's body, within the radius and 0.3 of suspension below the wheel's center.</summary>
		public bool GetGroundHit(out WheelHit hit)
		{
			var down = -transform.up;
			bool grounded = Physics.Cast(transform.position, down, Vector3.zero, radius + 0.3f, -1, QueryTriggerInteraction.Ignore, attachedRigidbody, out var ray);
			hit = new WheelHit { collider = ray.collider, point = ray.point, normal = ray.normal };
			return grounded;
		}

		public void GetWorldPose(out Vector3 pos, out Quaternion quat) { pos = transform.position; quat = transform.rotation; }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public Collider collider;
		public Rigidbody rigidbody { get { return collider ? collider.attachedRigidbody : null; } }
	}

	public struct ContactPoint { public Vector3 point, normal; }

	public class Collision
	{
		public GameObject gameObject;
		public Collider collider;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;
		public Transform transform { get { return gameObject ? gameObject.transform : null; } }
	}

	public static class Physics
	{
		static HashSet<(Collider, Collider)> sTouching = new HashSet<(Collider, Collider)>();

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1, QueryTriggerInteraction query = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(origin, direction, Vector3.zero, maxDistance, layerMask, query, null, out hitInfo);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = -1)
		{
			return Raycast(start, end - start, out hitInfo, Vector3.Distance(start, end), layerMask);
		}

		public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = -1)
		{
			return BoxCast(center, halfExtents, direction, out var _, orientation, maxDistance, layerMask);
		}

		public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = -1)
		{
			return Cast(center, direction, Extents(Matrix4x4.TRS(Vector3.zero, orientation, Vector3.one), halfExtents), maxDistance, layerMask, QueryTriggerInteraction.UseGlobal, null, out hitInfo);
		}

		public static bool CheckBox(Vector3 center, Vector3 halfExtents) { return CheckBox(center, halfExtents, Quaternion.identity); }

		public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = -1, QueryTriggerInteraction query = QueryTriggerInteraction.UseGlobal)
		{
			var box = new Bounds(center, Extents(Matrix4x4.TRS(Vector3.zero, orientation, Vector3.one), halfExtents) * 2f);
			return Colliders(layerMask, query).Any(c => Overlaps(c.bounds, box));
		}

		/// <summary>Fills results with the colliders whose bounds come within radius of position; returns how many.</summary>
		public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = -1, QueryTriggerInteraction query = QueryTriggerInteraction.UseGlobal)
		{
			int count = 0;
			foreach (var c in Colliders(layerMask, query)) {
				var b = c.bounds;
				if (count < results.Length && Vector3.Distance(Vector3.Min(Vector3.Max(position, b.min), b.max), position) <= radius) results[count++] = c;
			}
			return count;
		}

		/// <summary>The half extents along the world axes of a box of those half extents that m turns and scales.</summary>
		internal static Vector3 Extents(Matrix4x4 m, Vector3 half)
		{
			Vector3 extents = Vector3.zero;
			foreach (var axis in new[] { Vector3.right, Vector3.up, Vector3.forward }) {
				var v = m.MultiplyVector(Vector3.Scale(axis, half));
				extents += new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
			}
			return extents;
		}

		static IEnumerable<Collider> Colliders(int layerMask, QueryTriggerInteraction query)
		{
			return GameObject.All().Where(g => g.activeInHierarchy && (layerMask & 1 << g.layer) != 0)
				.SelectMany(g => g.components.OfType<Collider>())
				.Where(c => c.enabled && !c.destroyed && !(c is WheelCollider) && !(c.isTrigger && query == QueryTriggerInteraction.Ignore)).ToList();
		}

		static bool Overlaps(Bounds a, Bounds b)
		{
			return a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y && a.min.z < b.max.z && b.min.z < a.max.z;
		}

		/// <summary>
		/// The nearest collider that a ray (halfExtents zero: against the collider's own rotated box)
		/// or a box of those half extents (against the collider's bounds) meets within maxDistance.
		/// </summary>
		internal static bool Cast(Vector3 origin, Vector3 direction, Vector3 halfExtents, float maxDistance, int layerMask, QueryTriggerInteraction query, Rigidbody ignore, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			var dir = direction.normalized;
			float nearest = maxDistance;
			foreach (var c in Colliders(layerMask, query)) {
				if (ignore && c.attachedRigidbody == ignore) continue;
				Vector3 normal, point;
				float t;
				if (halfExtents == Vector3.zero) {
					var toLocal = c.transform.worldToLocalMatrix;
					if (!Slab(toLocal.MultiplyPoint(origin) - c.center, toLocal.MultiplyVector(dir), c.size * 0.5f, out t, out normal)) continue;
					normal = (c.transform.rotation * normal).normalized;
					point = origin + dir * t;
				} else {
					var b = c.bounds;
					if (!Slab(origin - b.center, dir, b.extents + halfExtents, out t, out normal)) continue;
					point = Vector3.Min(Vector3.Max(origin + dir * t, b.min), b.max);
				}
				if (t > nearest) continue;
				nearest = t;
				hitInfo = new RaycastHit { point = point, normal = normal, collider = c };
			}
			return hitInfo.collider;
		}

		/// <summary>Where a ray from outside a box of those half extents about the origin enters it, and the normal of that face.</summary>
		static bool Slab(Vector3 o, Vector3 d, Vector3 half, out float t, out Vector3 normal)
		{
			float[] po = { o.x, o.y, o.z }, pd = { d.x, d.y, d.z }, ph = { half.x, half.y, half.z };
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			int axis = 0;
			for (int i = 0; i < 3; i++) {
				if (Math.Abs(pd[i]) < 1e-9f) {
					if (Math.Abs(po[i]) >= ph[i]) { t = 0f; normal = Vector3.zero; return false; }
					continue;
				}
				float t1 = (-ph[i] - po[i]) / pd[i], t2 = (ph[i] - po[i]) / pd[i];
				if (Math.Min(t1, t2) > enter) { enter = Math.Min(t1, t2); axis = i; }
				exit = Math.Min(exit, Math.Max(t1, t2));
			}
			var n = new float[3];
			n[axis] = pd[axis] > 0f ? -1f : 1f;
			normal = new Vector3(n[0], n[1], n[2]);
			t = enter;
			return enter >= 0f && enter <= exit;
		}

		/// <summary>Runs after each fixed step: sends the enter messages of the pairs that began to overlap.</summary>
		internal static void Simulate()
		{
			var all = Colliders(-1, QueryTriggerInteraction.Collide).Select(c => (c, body: c.attachedRigidbody, box: c.bounds)).ToArray();
			var touching = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Length; i++) {
				for (int j = i + 1; j < all.Length; j++) {
					var a = all[i]; var b = all[j];
					if ((!a.body && !b.body) || a.body == b.body || !Overlaps(a.box, b.box)) continue;
					touching.Add((a.c, b.c));
					if (sTouching.Contains((a.c, b.c))) continue;
					if (a.c.isTrigger || b.c.isTrigger) {
						Send(a.c, "OnTriggerEnter", b.c);
						Send(b.c, "OnTriggerEnter", a.c);
					} else if ((a.body && !a.body.isKinematic) || (b.body && !b.body.isKinematic)) {
						Send(a.c, "OnCollisionEnter", Hit(a.c, a.box, b.c, b.box));
						Send(b.c, "OnCollisionEnter", Hit(b.c, b.box, a.c, a.box));
					}
				}
			}
			sTouching = touching;
		}

		/// <summary>What self's object learns of its collision with other: the middle of the overlap, and a normal out of other toward self.</summary>
		static Collision Hit(Collider self, Bounds selfBox, Collider other, Bounds otherBox)
		{
			Rigidbody selfBody = self.attachedRigidbody, otherBody = other.attachedRigidbody;
			var point = (Vector3.Max(selfBox.min, otherBox.min) + Vector3.Min(selfBox.max, otherBox.max)) * 0.5f;
			var gap = selfBox.center - otherBox.center;
			var depth = selfBox.extents + otherBox.extents - new Vector3(Math.Abs(gap.x), Math.Abs(gap.y), Math.Abs(gap.z));
			var normal = depth.x <= depth.y && depth.x <= depth.z ? new Vector3(Math.Sign(gap.x), 0, 0)
				: depth.y <= depth.z ? new Vector3(0, Math.Sign(gap.y), 0) : new Vector3(0, 0, Math.Sign(gap.z));
			return new Collision {
				gameObject = otherBody ? otherBody.gameObject : other.gameObject, collider = other,
				relativeVelocity = (otherBody ? otherBody.velocity : Vector3.zero) - (selfBody ? selfBody.velocity : Vector3.zero),
				contacts = new[] { new ContactPoint { point = point, normal = normal } }
			};
		}

		/// <summary>Calls the message on every script of the collider's object and of its rigidbody's object, enabled or not, as the engine does.</summary>
		static void Send(Collider c, string message, object arg)
		{
			var body = c.attachedRigidbody;
			foreach (var go in new[] { c.gameObject, body ? body.gameObject : null }.Where(g => g).Distinct()) go.SendMessage(message, arg);
		}
	}
}
