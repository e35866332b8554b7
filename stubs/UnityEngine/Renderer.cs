// Stand-in for the Unity engine: Renderer, a holder of materials; bounds enclose the mesh of its MeshFilter.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool castShadows = true;
		public bool receiveShadows = true;
		public Material[] sharedMaterials = new Material[0];
		[System.NonSerialized] bool ownMaterials;

		public Material sharedMaterial
		{
			get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
			set { sharedMaterials = new[] { value }; }
		}

		// As in Unity, material(s) give the renderer its own copies on first use (a new material when there is none).
		public Material material
		{
			get
			{
				if (sharedMaterials.Length == 0)
					sharedMaterials = new[] { new Material(Shader.Find("Diffuse")) };
				return materials[0];
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				if (!ownMaterials)
					sharedMaterials = System.Array.ConvertAll(sharedMaterials, m => m != null ? new Material(m) : null);
				ownMaterials = true;
				return sharedMaterials;
			}
			set { sharedMaterials = value; }
		}

		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter == null || filter.sharedMesh == null || filter.sharedMesh.vertices.Length == 0)
					return new Bounds(transform.position, Vector3.zero);
				Bounds local = filter.sharedMesh.bounds;
				var b = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					var corner = new Vector3((i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? -1f : 1f);
					b.Encapsulate(transform.TransformPoint(local.center + Transform.Mul(corner, local.extents)));
				}
				return b;
			}
		}
	}
}
