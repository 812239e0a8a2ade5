// Stand-in for the Unity engine: rigidbodies and colliders that hold what is set; no physics runs.
namespace UnityEngine
{
	public enum ForceMode { Acceleration = 5 }
	public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public Vector3 centerOfMass { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
		/// <summary>
		/// AddForce, AddTorque and AddForceAtPosition do nothing in this stub, unlike Unity, which
		/// applies them to the body in the physics step.
		/// </summary>
		public void AddForce(Vector3 force) { }
		public void AddForce(Vector3 force, ForceMode mode) { }
		public void AddTorque(Vector3 torque) { }
		public void AddForceAtPosition(Vector3 force, Vector3 position) { }
	}

	public class PhysicMaterial : Object { }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}
	public class BoxCollider : Collider { }
	public class SphereCollider : Collider { }

	public struct JointSpring { public float spring, damper; }
	public struct WheelFrictionCurve { public float stiffness; }
	public struct WheelHit
	{
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public float sidewaysSlip { get; set; }
	}

	public class WheelCollider : Collider
	{
		public float radius { get; set; } = 0.5f;
		public float mass { get; set; } = 1f;
		public float suspensionDistance { get; set; } = 0.3f;
		public JointSpring suspensionSpring { get; set; } = new JointSpring { spring = 35000f, damper = 4500f };
		public WheelFrictionCurve sidewaysFriction { get; set; } = new WheelFrictionCurve { stiffness = 1f };
		public float motorTorque { get; set; }
		public float brakeTorque { get; set; }
		/// <summary>
		/// rpm is always 0 and GetGroundHit never finds ground here, unlike Unity, which reports
		/// the wheel's spin and contact.
		/// </summary>
		public float rpm { get { return 0f; } }
		public bool GetGroundHit(out WheelHit hit) { hit = new WheelHit(); return false; }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; set; }
	}

	// Built by the host to report a contact (EngineHost.Collide).
	public class Collision
	{
		public GameObject gameObject { get; set; }
		public Vector3 relativeVelocity { get; set; }
		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
	}

	// Raycasts hit nothing: there is no scene geometry.
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = new RaycastHit(); return false; }
	}
}
