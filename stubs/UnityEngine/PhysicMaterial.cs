// Stand-in for the Unity engine: PhysicMaterial, a holder of friction values.
namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
		public float dynamicFriction = 0.6f;

		public PhysicMaterial(string name)
		{
			this.name = name;
		}
	}
}
