// Stand-in for the Unity engine: Debug (Log is silent, drawing does nothing).
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		public static void Break()
		{
		}
	}
}
