using UnityEngine;

/// <summary>Marks a building as still under construction; SVConstructableBuilding removes it when done.</summary>
public class SVConstructionSite : MonoBehaviour
{
}
