/*
 * Stand-in for the Unity engine's physics: no collision physics runs here. Queries (Raycast,
 * Linecast, BoxCast, CheckBox, OverlapSphereNonAlloc) report nothing hit; a Rigidbody moves its
 * transform by its velocity each fixed step, pushed or braked by its wheel colliders' torque;
 * colliders keep their flags and report bounds.
 */
using System;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public class Rigidbody : Behaviour
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
		public float mass = 1f, drag, angularDrag;
		public bool isKinematic, freezeRotation, useGravity = true;
		public RigidbodyConstraints constraints;
		public RigidbodyInterpolation interpolation;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			switch (mode) {
				case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / mass); break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { AddForce(force, mode); }

		internal void Step(float dt)
		{
			if (isKinematic) return;
			foreach (var wheel in GetComponentsInChildren<WheelCollider>()) {
				if (wheel.attachedRigidbody == this) wheel.Drive(this, dt);
			}
			velocity *= Mathf.Clamp01(1f - drag * dt);
			transform.position += velocity * dt;
		}
	}

	public class PhysicMaterial : Object { }

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public PhysicMaterial material;
		internal Vector3 size = Vector3.one;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale)); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public new Vector3 size { get { return base.size; } set { base.size = value; } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius { get { return size.x / 2f; } set { size = Vector3.one * value * 2f; } }
	}

	public class MeshCollider : Collider { public bool convex; }
	public class CapsuleCollider : Collider { }

	public struct WheelHit
	{
		public Collider collider;
		public Vector3 point, normal;
		public float sidewaysSlip;
	}

	public class WheelCollider : Collider
	{
		public float radius = 0.5f, mass = 20f, motorTorque, brakeTorque, steerAngle;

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

		public bool isGrounded { get { return false; } }

		public bool GetGroundHit(out WheelHit hit) { hit = default(WheelHit); return false; }

		public void GetWorldPose(out Vector3 pos, out Quaternion quat) { pos = transform.position; quat = transform.rotation; }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Rigidbody rigidbody { get { return collider ? collider.attachedRigidbody : null; } }
		public Transform transform { get { return collider ? collider.transform : null; } }
	}

	public struct ContactPoint { public Vector3 point, normal; }

	public class Collision
	{
		public GameObject gameObject;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts = new ContactPoint[0];
		public Transform transform { get { return gameObject ? gameObject.transform : null; } }
		public Collider collider { get { return gameObject ? gameObject.GetComponent<Collider>() : null; } }
	}

	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = -1) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1, QueryTriggerInteraction query = QueryTriggerInteraction.UseGlobal) { hitInfo = default(RaycastHit); return false; }
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = -1) { return false; }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = -1) { hitInfo = default(RaycastHit); return false; }
		public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = -1) { return false; }
		public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = -1) { hitInfo = default(RaycastHit); return false; }
		public static bool CheckBox(Vector3 center, Vector3 halfExtents) { return CheckBox(center, halfExtents, Quaternion.identity); }
		public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = -1, QueryTriggerInteraction query = QueryTriggerInteraction.UseGlobal) { return false; }
		public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = -1, QueryTriggerInteraction query = QueryTriggerInteraction.UseGlobal) { return 0; }
	}
}
