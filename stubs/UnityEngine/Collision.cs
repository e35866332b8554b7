// Stand-in for the Unity engine: what OnCollisionEnter is told about the other collider.
namespace UnityEngine
{
	public class Collision
	{
		public Collider collider;
		public Rigidbody rigidbody;
		public Vector3 relativeVelocity;
	}
}
