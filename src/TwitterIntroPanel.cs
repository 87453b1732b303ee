using UnityEngine;
using System;

public class TwitterIntroPanel : MonoBehaviour, IMotdData {
	public ProtoMotd MotdData { get; set; }
	public MotdMainDialog MotdMainDialog { get; set; }

	string introFlag;

	void Start()
	{
		if (false == Application.isPlaying)
		{
			return;
		}

		introFlag = TwitterManager.Instance.GetIntroFlag();
	}
	
	void Update()
	{
		if (false == Application.isPlaying)
		{
			return;
		}
	}

	private void OnOkayClicked()
	{
		ProtoTwitterPackage activePackage = TwitterManager.Instance.GetActivePackage();
		if (activePackage != null)
		{
			StatManager.Instance.TrackCount("hud_clicks", "motd", activePackage.id + "_intro", "click", 1);
		}

		//Go straight to the follow tab if the player has already seen this flag before, otherwise set it up so we can send the player to the birdhouse path.
		if (introFlag != null && InventoryHelper.GetFlag(introFlag) > 0)
		{
			CommunityDialog communityDialog = SVUIManager.Instance.OpenCustomDialog<CommunityDialog>();
			if (communityDialog != null)
			{
				communityDialog.SetDefaultTab(communityDialog.TwitterTab);
			}
		}
		else
		{
			GameObject birdHouseObject = TwitterManager.Instance.BirdhouseObject;	//Will only exist if the player has already been to HQ (can confirm because of BirdhouseObject use in TwitterManager.Follow)
			if (birdHouseObject != null) 
			{
				Vector3 localPosition = Vector3.zero;
				// Only the first child's offset is used, to aim the arrow; with no children the
				// arrow sits at the object's origin.
				foreach (Transform childTransform in birdHouseObject.transform)
				{
					localPosition = childTransform.localPosition;
					break;
				}
				
				BouncyArrow.AttachArrowToWorld(birdHouseObject, birdHouseObject.transform.position + localPosition, BouncyArrow.ArrowDirection.Down, 50, 50, BouncyArrow.ArrowStyle.Tap);
				float zoomDistance = SVRtsCameraController.GetNonNormalizedDistance(1.0f);
				SVRtsCameraController.FocusCameraAt(birdHouseObject.transform.position, zoomDistance, (Action)null, 2.0f, false);
				
				// The flag is only set when the birdhouse exists, so a player who never reached it
				// sees the intro path again.
				if (introFlag != null)
				{
					InventoryHelper.SetFlag(introFlag, 1);
				}
			}
		}

		ClosePanel();
	}

	private void OnCloseClick()
	{
		ClosePanel();
	}

	public void ClosePanel()
	{
		SVDialog dialog = GetComponent<SVDialog>();
		if (dialog == null)
		{
			if (MotdMainDialog != null)
			{
				SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject);
			}
		} else
		{
			SVUIManager.Instance.CloseDialog(this.gameObject);
		}
	}
}
