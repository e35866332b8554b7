// Stand-in for the Unity engine: Font, known by name only.
namespace UnityEngine
{
	public class Font : Object
	{
	}
}
