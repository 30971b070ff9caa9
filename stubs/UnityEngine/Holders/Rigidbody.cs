// Stands in for the Unity engine: Rigidbody, a holder of body settings; nothing is simulated and forces do nothing.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		public void MoveRotation(Quaternion rot)
		{
			rotation = rot;
		}

		public void AddForce(Vector3 force) { }
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { }
		public void AddTorque(Vector3 torque, ForceMode mode) { }
	}
}
