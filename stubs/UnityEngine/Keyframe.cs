// Stand-in for the Unity engine: Keyframe, as AnimationCurve uses it.
namespace UnityEngine
{
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;
	}
}
