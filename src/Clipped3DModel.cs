using UnityEngine;

/// <summary>
/// A 3D model shown inside a clipped UI panel: the tint applied to its look and the vertical
/// offset of the panel's clip region that it is cut against.
/// </summary>
public class Clipped3DModel : MonoBehaviour
{
	public Color tint = Color.white;

	public float yPanelClipOffset;
}
