using UnityEngine;

/// <summary>
/// Shown after the player has created a club; its prefab holds the intro to running one.
/// </summary>
public class AllianceCreationIntroDialog : MonoBehaviour
{
}
