using UnityEngine;

/// <summary>
/// A wing of a car; IRDSCarControllInput only looks it up.
/// </summary>
public class IRDSWing : MonoBehaviour
{
}
