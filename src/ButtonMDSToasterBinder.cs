/*
 * Shows a toaster for the configured duration each time the binder binds.
 */
using UnityEngine;

public class ButtonMDSToasterBinder : UIBinderBase
{
	public float duration;

	protected override void OnBind()
	{
		ToasterHelper.ShowMDSToaster(duration);
	}
}
