// Stand-in for the Unity engine: GUIElement, placed on the screen by its transform's viewport position.
namespace UnityEngine
{
	public class GUIElement : Behaviour
	{
	}
}
