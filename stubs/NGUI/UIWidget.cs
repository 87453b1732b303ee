// A small replacement of the NGUI widget library's UIWidget, written from its callers: the base of the
// label, sprite and texture widgets. It holds colour, alpha, depth and size; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public Transform cachedTransform { get { return transform; } }

	/// <summary>Corners of the widget's rectangle, centred on its transform, in its local space.</summary>
	public Vector3[] localCorners
	{
		get
		{
			float x = width * 0.5f, y = height * 0.5f;
			return new Vector3[] { new Vector3(-x, -y), new Vector3(-x, y), new Vector3(x, y), new Vector3(x, -y) };
		}
	}

	/// <summary>Rounds the position and scale to whole units, as pixel-perfect placement does.</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = cachedTransform.localPosition;
		cachedTransform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
		Vector3 ls = cachedTransform.localScale;
		cachedTransform.localScale = new Vector3(Mathf.Round(ls.x), Mathf.Round(ls.y), 1f);
	}
}
