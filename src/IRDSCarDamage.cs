using UnityEngine;

/// <summary>
/// Damage settings of a car: whether it takes damage and the car's size.
/// </summary>
public class IRDSCarDamage : MonoBehaviour
{
	public bool disableDamage;
	//length, width and height of the car
	public float hCarDim, wCarDim, hCarHeightDim;
}
