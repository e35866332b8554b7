// Stand-in for the Unity engine: Rigidbody, moved by the forces and torques applied during the fixed step.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		/// <summary>
		/// Stays zero until set, unlike Unity, which computes the centre of mass from the attached
		/// colliders.
		/// </summary>
		public Vector3 centerOfMass;
		public float maxAngularVelocity = 7f;
		public bool useGravity = true;
		public bool isKinematic;
		public bool useConeFriction;
		Vector3 inertia;
		Vector3 force;
		Vector3 torque;

		public Vector3 worldCenterOfMass
		{
			get { return transform.position + transform.rotation * centerOfMass; }
		}

		// Diagonal, in the body's frame; until set, that of a box the size of the body's first box collider.
		public Vector3 inertiaTensor
		{
			get
			{
				if (inertia != Vector3.zero)
					return inertia;
				BoxCollider box = GetComponentInChildren<BoxCollider>();
				Vector3 s = box != null ? Transform.Mul(box.size, box.transform.lossyScale) : Vector3.one;
				return mass / 12f * new Vector3(s.y * s.y + s.z * s.z, s.x * s.x + s.z * s.z, s.x * s.x + s.y * s.y);
			}
			set { inertia = value; }
		}

		// Every mode becomes the force that gives the same change over one fixed step.
		static float Scale(ForceMode mode, float m)
		{
			switch (mode)
			{
				case ForceMode.Acceleration: return m;
				case ForceMode.Impulse: return 1f / Time.fixedDeltaTime;
				case ForceMode.VelocityChange: return m / Time.fixedDeltaTime;
				default: return 1f;
			}
		}

		public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
		{
			force += f * Scale(mode, mass);
		}

		public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force)
		{
			// Mass is passed as 1, so Acceleration and VelocityChange torques are still divided by
			// the inertia tensor in Integrate, unlike Unity, where those modes ignore inertia.
			torque += t * Scale(mode, 1f);
		}

		public void AddForceAtPosition(Vector3 f, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(f, mode);
			torque += Vector3.Cross(position - worldCenterOfMass, f * Scale(mode, mass));
		}

		public Vector3 GetPointVelocity(Vector3 worldPoint)
		{
			return velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass);
		}

		internal void Integrate(float dt)
		{
			if (!isKinematic)
			{
				velocity += (force / mass + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
				velocity *= 1f / (1f + drag * dt);
				Quaternion r = transform.rotation;
				Vector3 local = Quaternion.Inverse(r) * torque;
				Vector3 i = inertiaTensor;
				angularVelocity += r * new Vector3(local.x / i.x, local.y / i.y, local.z / i.z) * dt;
				angularVelocity *= 1f / (1f + angularDrag * dt);
				if (angularVelocity.magnitude > maxAngularVelocity)
					angularVelocity = angularVelocity.normalized * maxAngularVelocity;
				Vector3 com = worldCenterOfMass + velocity * dt;
				float angle = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
				if (angle > 0f)
					r = Quaternion.AngleAxis(angle, angularVelocity.normalized) * r;
				transform.rotation = r;
				transform.position = com - r * centerOfMass;
			}
			force = torque = Vector3.zero;
		}
	}
}
