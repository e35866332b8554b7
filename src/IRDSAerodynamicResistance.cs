using UnityEngine;

/// <summary>
/// Air resistance of a car; IRDSCarControllInput only looks it up.
/// </summary>
public class IRDSAerodynamicResistance : MonoBehaviour
{
}
