/*
 * Fills one ruin card in a castle keep dialog. Setup looks up whether the player owns the ruin and
 * shows its name, icon and mastery stars. It then picks the locked, not-purchased or available
 * group. The Go button closes the dialog and either focuses the camera on the owned ruin or opens
 * the market for it.
 */
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

public class CastleKeepAnimalCard : MonoBehaviour
{
	public UILabel NameLabel;

	public UISprite Icon;

	public UISlider[] MasteryStars;

	public UIButton GoButton;

	public UILabel LockLevelLabel;

	public GameObject LockIcon;

	public GameObject LockGroup;

	public GameObject AvailableGroup;

	public GameObject NotPurchasedGroup;

	private ProtoRuin _protoRuin;

	private RuinBehavior _ruinBehavior;

	private CastleKeepDialog _dialog;

	public void Setup(ProtoRuin protoRuin, CastleKeepDialog dialog)
	{
		_protoRuin = protoRuin;
		_dialog = dialog;
		_ruinBehavior = HeroManager.Instance.GetRuin(_protoRuin.id);
		NameLabel.text = _protoRuin.GetItemName();
		UIHelper.SetIcon(_protoRuin.icon, Icon);
		if (_ruinBehavior != null)
		{
			int masteryPoints = _ruinBehavior.MasteryPoints;
			int masteryLevel = _ruinBehavior.GetMasteryForPoints(masteryPoints).masteryLevel;
			// Stars below the mastery level are full, the star at the level shows progress, and
			// the rest are empty, e.g. level 1 with three stars gives [1, progress, 0]; stars are
			// left untouched when the ruin is not owned.
			for (int i = 0; i < MasteryStars.Length; i++)
			{
				float value;
				if (i == masteryLevel)
				{
					value = _ruinBehavior.GetMasteryProgressToNextLevel(masteryPoints);
				}
				else if (i < masteryLevel)
				{
					value = 1f;
				}
				else
				{
					value = 0f;
				}
				MasteryStars[i].value = value;
			}
		}
		// Exactly one of the locked, not-purchased and available groups ends up active.
		bool levelLocked = SVLevelManager.Instance.Level < _protoRuin.levelUnlock;
		LockGroup.SetActive(levelLocked);
		LockIcon.SetActive(levelLocked);
		NotPurchasedGroup.SetActive(!levelLocked && _ruinBehavior == null);
		AvailableGroup.SetActive(!levelLocked && _ruinBehavior != null);
		LockLevelLabel.text = ZLoc.T2("Dialogs", "CastleKeepCard_LevelUnlock", "level", _protoRuin.levelUnlock);
		GoButton.gameObject.SetActive(!levelLocked);
	}

	private void OnGoClick()
	{
		SVUIManager.Instance.CloseDialog(_dialog.gameObject);
		// An owned ruin is shown in the world; otherwise the market opens on its id.
		if (_ruinBehavior != null)
		{
			SVRtsCameraController.FocusCameraAt(_ruinBehavior.transform.position);
		}
		else
		{
			Market.OpenDialog(_protoRuin.id);
		}
	}
}
