// Stand-in for the Unity engine: Camera, a holder of its settings.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
	}
}
