// Stand-in for Unity's Rigidbody and ForceMode (the engine is not available here): velocities move the object each step.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }

		// Radians per second about the vector's direction.
		public Vector3 angularVelocity { get; set; }

		public void AddTorque(float x, float y, float z, ForceMode mode)
		{
			angularVelocity = angularVelocity + new Vector3(x, y, z) * Engine.fixedStep;
		}

		internal void Integrate(float dt)
		{
			Transform t = transform;
			if (velocity.sqrMagnitude > 0f)
				t.position = t.position + velocity * dt;
			float w = angularVelocity.magnitude;
			if (w > 0f)
				t.rotation = Quaternion.AngleAxis(w * dt * 57.29578f, angularVelocity) * t.rotation;
		}
	}

	public enum ForceMode
	{
		Acceleration
	}
}
