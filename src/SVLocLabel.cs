using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

/// <summary>
/// Localizes the UILabel on its object: the text of LocKey in Package, with the replacements given
/// as name, value pairs. It localizes itself on start and again whenever asked.
/// </summary>
[RequireComponent(typeof(UILabel))]
public class SVLocLabel : MonoBehaviour
{
	public string Package = "Dialogs";

	public string LocKey;

	private void Start()
	{
		Localize();
	}

	public void Localize(params object[] replacements)
	{
		UILabel label = GetComponent<UILabel>();
		if (label != null && !string.IsNullOrEmpty(LocKey))
		{
			label.text = ZLoc.T2(Package, LocKey, replacements ?? new object[0]);
		}
	}
}
