using UnityEngine;

/// <summary>
/// A badge that shows a number of alerts and hides at zero. Its owner sets the number
/// (UpdateNumAlerts); with a Key set, it counts the alerts with that id or category itself and
/// follows their changes.
/// </summary>
public class SVAlertBadge : MonoBehaviour
{
	public UILabel CountLabel;

	/// <summary>The object shown while there are alerts; the badge's widgets when unset.</summary>
	public GameObject Visual;

	private string _key;

	public string Key
	{
		get { return _key; }
		set
		{
			_key = value;
			CountKey();
		}
	}

	private void OnEnable()
	{
		SVEngineNotifications.AlertManagerUpdate += CountKey;
		CountKey();
	}

	private void OnDisable()
	{
		SVEngineNotifications.AlertManagerUpdate -= CountKey;
	}

	private void CountKey()
	{
		if (!string.IsNullOrEmpty(_key) && this != null)
		{
			UpdateNumAlerts(SVAlertManager.Instance.NumForKey(_key));
		}
	}

	public void UpdateNumAlerts(int numAlerts)
	{
		bool show = numAlerts > 0;
		if (Visual != null)
		{
			Visual.SetActive(show);
		}
		else
		{
			UIHelper.SetWidgetsVisible(gameObject, show);
		}
		if (CountLabel != null)
		{
			CountLabel.text = numAlerts.ToString();
		}
	}
}
