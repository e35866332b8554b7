using UnityEngine;

/// <summary>
/// Marks the point ahead of a car (the "Depth" child) that IRDSCarCamera uses for its depth point.
/// </summary>
public class IRDSObjectDepthPointFinder : MonoBehaviour
{
}
