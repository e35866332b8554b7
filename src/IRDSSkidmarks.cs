using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Skidmarks of a car and the ground surfaces: for each physic material, the bump, sink and
/// rolling resistance factors that the wheels apply on it.
/// </summary>
public class IRDSSkidmarks : MonoBehaviour
{
	/// <summary>
	/// One ground surface and its factors.
	/// </summary>
	[System.Serializable]
	public class SurfaceMaterial
	{
		public PhysicMaterial physicsMaterials;
		public float bumpFactor;
		//moves the suspension down into the ground
		public float sinkFactor;
		public float rollingResistCoef;
		//grip on ground without a physic material (default entry only); 1 leaves grip unchanged
		public float noMaterialFriction = 1f;
	}

	public List<SurfaceMaterial> physicsMaterials;
	public SurfaceMaterial trackPhysicMaterial, grassPhysicMaterial, sandPhysicMaterial, grassSandPhysicMaterial;
	//used when the ground's material is in no entry
	public SurfaceMaterial defaulNoPhysicMaterial;
}
