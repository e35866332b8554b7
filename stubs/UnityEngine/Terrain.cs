// Stand-in for the Unity engine: Terrain; the plain scene has none.
namespace UnityEngine
{
	public class Terrain : Behaviour
	{
		public TerrainData terrainData;

		public static Terrain activeTerrain
		{
			get { return null; }
		}
	}

	public class TerrainData : Object
	{
		public Vector3 size;
	}
}
