// Stand-in for the Unity engine: Time, advanced by the host (before the first frame deltaTime is one fixed step, as in Unity).
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; } = 0.02f;
		public static float fixedTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;

		public static float timeSinceLevelLoad
		{
			get { return time; }
		}

		internal static void Reset()
		{
			time = fixedTime = 0f;
			deltaTime = fixedDeltaTime = 0.02f;
			timeScale = 1f;
		}
	}
}
