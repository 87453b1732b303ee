using UnityEngine;

/// <summary>
/// A check box: a tap toggles it, and the check mark shows while it is active.
/// </summary>
public class CheckBoxController : MonoBehaviour
{
	public GameObject CheckMark;

	public bool IsActive { get; private set; }

	private void Start()
	{
		UpdateCheckMark();
	}

	private void OnClick()
	{
		ToggleActive();
	}

	public void ToggleActive()
	{
		IsActive = !IsActive;
		UpdateCheckMark();
	}

	private void UpdateCheckMark()
	{
		if (CheckMark != null)
		{
			CheckMark.SetActive(IsActive);
		}
	}
}
