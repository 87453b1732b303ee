using UnityEngine;

/// <summary>
/// Marks the construction site look of a multi-stage building while it is being built.
/// </summary>
public class MultiStageConstructionSite : MonoBehaviour
{
}
