// Stand-in for the Unity engine: the base of game scripts; the host sends it Awake, Start, FixedUpdate, Update, LateUpdate, OnGUI.
namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
	}
}
