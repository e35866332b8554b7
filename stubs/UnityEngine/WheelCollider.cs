// Stand-in for the Unity engine: WheelCollider, which finds the ground and pushes its body up with its spring and damper, and
// past the suspension's full travel with a stiff stop (no friction).
namespace UnityEngine
{
	public class WheelCollider : Collider
	{
		public float radius = 0.5f;
		public float suspensionDistance = 0.3f;
		public JointSpring suspensionSpring = new JointSpring { spring = 35000f, damper = 4500f, targetPosition = 0.5f };
		public Vector3 center;
		public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { extremumSlip = 1f, extremumValue = 20000f, asymptoteSlip = 2f, asymptoteValue = 10000f, stiffness = 1f };
		public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { extremumSlip = 1f, extremumValue = 20000f, asymptoteSlip = 2f, asymptoteValue = 10000f, stiffness = 1f };
		float lastCompression;

		public override Bounds bounds
		{
			get { return new Bounds(transform.TransformPoint(center), Vector3.one * radius * 2f); }
		}

		public bool isGrounded
		{
			get { return Physics.Cast(transform.TransformPoint(center), -transform.up, Reach, attachedRigidbody, out _); }
		}

		float Reach
		{
			get { return (radius + suspensionDistance) * transform.lossyScale.y; }
		}

		// The nearest collider straight below the centre within radius + suspension distance; the force is the
		// spring's, its damper taking the compression's change since the last physics step, plus the stop's.
		public bool GetGroundHit(out WheelHit hit)
		{
			return Contact(out hit, out _);
		}

		bool Contact(out WheelHit hit, out float compression)
		{
			hit = new WheelHit();
			compression = 0f;
			if (!Physics.Cast(transform.TransformPoint(center), -transform.up, Reach, attachedRigidbody, out RaycastHit ray))
				return false;
			compression = Reach - ray.distance;
			float speed = (compression - lastCompression) / Time.fixedDeltaTime;
			hit.point = ray.point;
			hit.normal = ray.normal;
			hit.collider = ray.collider;
			hit.force = Mathf.Max(0f, suspensionSpring.spring * compression + suspensionSpring.damper * speed);
			// Past the full travel a stiff, damped stop holds the body up, as a contact would.
			float past = compression - suspensionDistance * transform.lossyScale.y, step = Time.fixedDeltaTime;
			if (past > 0f && attachedRigidbody != null)
				hit.force += Mathf.Max(0f, attachedRigidbody.mass * (0.1f * past / (step * step) + 0.25f * speed / step));
			return true;
		}

		// Each physics step, before the bodies move: a grounded wheel pushes its body along its up axis at the contact.
		internal void Suspend()
		{
			Rigidbody body = attachedRigidbody;
			if (Contact(out WheelHit hit, out float compression) && body != null)
				body.AddForceAtPosition(transform.up * hit.force, hit.point);
			lastCompression = compression;
		}
	}

	public struct WheelHit
	{
		public Vector3 point;
		public Vector3 normal;
		public Collider collider;
		public float force;
	}

	public struct JointSpring
	{
		public float spring;
		public float damper;
		public float targetPosition;
	}

	public struct WheelFrictionCurve
	{
		public float extremumSlip;
		public float extremumValue;
		public float asymptoteSlip;
		public float asymptoteValue;
		public float stiffness;
	}
}
