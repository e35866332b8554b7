using UnityEngine;

/// <summary>
/// An anti-roll bar of a car; IRDSCarControllInput only looks it up.
/// </summary>
public class IRDSAntiRollBar : MonoBehaviour
{
}
