using UnityEngine;

/// <summary>
/// Visual parts of a car; holds the car's skidmarks, whose surfaces the wheels read.
/// </summary>
public class IRDSCarVisuals : MonoBehaviour
{
	//found on this object or its children when left empty
	public IRDSSkidmarks skidmarks;

	public IRDSSkidmarks GetSkidmarks()
	{
		if (skidmarks == null)
		{
			skidmarks = GetComponentInChildren<IRDSSkidmarks>();
		}
		return skidmarks;
	}
}
