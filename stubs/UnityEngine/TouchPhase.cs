// Stand-in for the Unity engine: TouchPhase.
namespace UnityEngine
{
	public enum TouchPhase
	{
		Stationary = 2,
		Ended = 3
	}
}
