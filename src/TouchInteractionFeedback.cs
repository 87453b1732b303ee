using UnityEngine;

/// <summary>
/// The prefab of the effect played where the player touches the farm; DooberHelper holds it
/// beside the doober prefabs.
/// </summary>
public class TouchInteractionFeedback : MonoBehaviour
{
}
