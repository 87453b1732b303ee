/*
 * Springs a scrolling panel so that a chosen item moves to its x origin and stays there until the
 * user presses the panel.
 */
using UnityEngine;

public class SVDrivenPanel : MonoBehaviour
{
	public GameObject Panel;

	public float Amp = 5f;

	private Transform _forced;

	private bool _mouseDown;

	private void OnPress(bool pressed)
	{
		if (!pressed)
		{
			this._mouseDown = false;
		}
		else
		{
			this._mouseDown = true;
			this._forced = null;
		}
	}

	public void GotoItem(Transform t)
	{
		this._forced = t;
	}

	private void Update()
	{
		// The spring restarts every frame until a press clears the target, and only x moves
		// because y and z keep the panel's own values.
		if (this._forced && !this._mouseDown && this.Panel != null)
		{
			Vector3 localOffset = -this.Panel.transform.InverseTransformPoint(this._forced.position);
			localOffset.y = this.Panel.transform.localPosition.y;
			localOffset.z = this.Panel.transform.localPosition.z;
			SpringPanel.Begin(this.Panel, localOffset, this.Amp);
		}
	}
}
