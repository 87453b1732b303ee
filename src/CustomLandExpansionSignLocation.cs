/*
 * Holds a land expansion id string set on a scene object.
 */
using UnityEngine;

public class CustomLandExpansionSignLocation : MonoBehaviour
{
	public string LandExpansionId;
}
