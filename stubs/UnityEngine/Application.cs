// Stand-in for the Unity engine: Application (isPlaying is true between Host.Play and Host.Reset).
namespace UnityEngine
{
	public static class Application
	{
		public static bool isPlaying { get; internal set; }
	}
}
