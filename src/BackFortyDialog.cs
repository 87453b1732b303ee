/*
 * Runs a dialog where the player fills a fixed number of outgoing package slots from the vault and
 * sends them through BackFortyManager. Setup slides the send view in and rebuilds the slot grid.
 * Clicking an empty slot calls PopulatePreSend, which slides in the vault and amount dial and
 * installs callbacks for the chosen item. Confirming creates a staged package in the manager and
 * hands it back to the slot, and ClosePreSend reverses the slide. On close, staged packages are
 * discarded unless SendPackages ran, and the vault's filter and removal flag are restored.
 */
using System.Collections.Generic;
using UnityEngine;
using Wellezo.Core.Util;
using Legacy.Wellezo.Zdk.ZLocalization;

public class BackFortyDialog : MonoBehaviour
{
	/// <summary>
	/// Durations in seconds passed to TweenPanel for each slide; the out value is the longer of the
	/// two.
	/// </summary>
	private const float PanelTweenDurationIn = 0.5f;
	private const float PanelTweenDurationOut = 0.75f;
	
	#region Public Var
	
	public UIGrid SendGrid;
	public GameObject SendCellPrefab;
	public GameObject SendButton;
	public Transform ViewSendFadeGroup;
	public Transform SendPanel;
	public UILabel SendPanelTitle;
	public Transform PanelTarget;
	public Transform VaultPanelTarget;
	public StorageDialog VaultPanel;
	public Transform DialPanel;
	public Transform DialPanelIn;
	public Transform DialPanelOut;
	public UISprite PreSendIcon;
	public GameObject PreSendHide;
	public SeafarerScrollCell PreSendAmount;
	public SVButtonCallDelegate PreSendButton;
	public UILabel SendItemLabel;
	
	#endregion
	
	/// <summary>
	/// Set only by SendPackages; OnDialogClosing reads it to decide whether to discard the packages
	/// staged in BackFortyManager.
	/// </summary>
	private bool _packagesSent = false;
	
	private void Awake()
	{
		// A no-op selection handler, so vault clicks do nothing until PopulatePreSend replaces it
		// with one bound to a slot.
		VaultPanel.OverrideAction = delegate(string selectedItem)
		{
		};
		
		// While this dialog owns the vault, the vault lists items through VaultFilter and blocks
		// item removal; OnDialogClosing undoes both.
		VaultPanel.BackFortyFilter = VaultFilter;
		VaultPanel.AllowItemRemoval = false;
	}
	
	/// <summary>
	/// Returns how many of an item can still be offered: the given count minus what is already
	/// staged outgoing, floored at zero. Items without canSendToBackForty give 0. Example: 10 held
	/// with 4 staged gives 6; 3 held with 5 staged gives 0.
	/// </summary>
	private int VaultFilter(ProtoInventoryItem item, int count)
	{
		if (item.canSendToBackForty)
		{
			int resultCount = count - BackFortyManager.Instance.GetOutgoingCount(item.id);
			if (resultCount <= 0)
			{
				return 0;
			}
			return resultCount;
		}
			
		return 0;
	}
	
	private void Start()
	{
		this.GetComponent<Animation>().Play("Seafarer_In");
		// The vault's collider stays off until PopulatePreSend, so the vault only takes input
		// while it is slid into view.
		VaultPanel.GetComponent<BoxCollider>().enabled = false;
		
		// Forwards drag, press and click from the vault to this dialog, so a press released on the
		// vault reaches OnPress.
		UIForwardEvents events = VaultPanel.gameObject.AddComponent<UIForwardEvents>();
		events.onDrag = true;
		events.onPress = true;
		events.onClick = true;
		events.target = gameObject;
	}
	
	private void OnDialogClosing()
	{
		// Closing without a send discards the staged packages and records the abandoned send.
		if (!_packagesSent)
		{
			BackFortyManager.Instance.ClearOutgoingPackages();
			StatManager.Instance.TrackCount("game_actions", "web_truck", "truck_send", "close_dialog");
		}

		// Restores the vault only if its filter is still this dialog's, leaving any filter set by
		// another owner alone.
		if (VaultPanel.BackFortyFilter == VaultFilter)
		{
			VaultPanel.BackFortyFilter = null;
			VaultPanel.AllowItemRemoval = true;
		}
		SVGameStateManager gameStateManager = SVGameStateManager.Instance;
		MiniHudState miniHudState = MiniHudState.Instance;
		// Pops the mini-HUD state only when both singletons exist.
		if (gameStateManager != null && miniHudState != null)
		{
			gameStateManager.PopGameState(miniHudState);
		}
		
		HUDTween.RaiseReset(HUDTweenType.disperse);
	}
	
	public void Setup()
	{
		SendPanel.gameObject.SetActive(true);
		// The title gets the web farm name only when it carries an SVLocLabel.
		SVLocLabel locLabel = SendPanelTitle.GetComponent<SVLocLabel>();
		if (locLabel != null)
		{
			locLabel.Localize("webFarmName", BackFortyManager.Instance.webFarmName);
		}
		
		TweenPanel(ViewSendFadeGroup, Vector3.zero, PanelTweenDurationIn);
		
 		PopulateGoods();
	}
	
	private void TweenPanel(Transform t, Vector3 target, float deployDuration)
	{
		ZTween.LocalMoveTo(t.gameObject, target, deployDuration, ZTween.Ease.EaseOutBack);
	}

	void AnimationOut()
	{
		SVToaster.DismissAllToasters();
		// Slides the send view 660 units to the left over the longer out duration.
		TweenPanel(ViewSendFadeGroup, new Vector3(-660, 0, 0), PanelTweenDurationOut);
		HUDTween.RaiseReset(HUDTweenType.disperse);
	}
	
	void OnPress(bool pressed)
	{
		// Any released press that reaches this object, including ones forwarded from the vault,
		// closes the pre-send view.
		if (!pressed)
		{
			ClosePreSend();
		}
	}
	
	void SendPackages()
	{
		// With nothing staged, this does nothing and the dialog stays open. The flag is set before
		// closing so that OnDialogClosing skips clearing packages and skips the abandon stat.
		if (BackFortyManager.Instance.OutgoingPackages())
		{
			_packagesSent = true;
			BackFortyManager.Instance.SendOutgoingPackages();
			SVUIManager.Instance.CloseDialog(gameObject);
		}
	}
	
	private void ClosePreSend()
	{
		// Turns off vault input, the confirm button and the amount buttons while the pre-send view
		// slides away.
		VaultPanel.GetComponent<BoxCollider>().enabled = false;
		PreSendButton.GetComponent<UIButton>().isEnabled = false;
		PreSendAmount.EnableUIButtons(false);
		
		// Reverses PopulatePreSend: the send panel returns to origin, the vault goes to its stored
		// target and the dial to its out anchor.
		TweenPanel(SendPanel, Vector3.zero, PanelTweenDurationIn);
		TweenPanel(VaultPanel.transform, VaultPanelTarget.localPosition, PanelTweenDurationOut);
		TweenPanel(DialPanel, DialPanelOut.localPosition, PanelTweenDurationOut);
		
		if (SendButton != null)
		{
			// The send button is enabled and wobbles only when at least one package is staged.
			if (BackFortyManager.Instance.OutgoingPackages())
			{
				SendButton.GetComponentInChildren<UIButton>().isEnabled = true;
				
				SendButton.GetComponent<Animation>().Play("GenericWobble");
			}
			else
			{
				SendButton.GetComponentInChildren<UIButton>().isEnabled = false;
			}
		}
	}
	
	private void PopulateGoods()
	{	
		SVToaster.DismissAllToasters();
		
		// Always takes index 0 and stops only at zero children, so it depends on each destroyed
		// child leaving the grid's child list at once.
		while(SendGrid.transform.childCount > 0)
		{
			Transform child = SendGrid.transform.GetChild(0);
			NGUITools.Destroy(child.gameObject);
		}
		
		// The slot count comes from the BackFortyOfferSlots setting; zero or less builds no slots.
		// Each cell starts empty with no unload callback, so clicking it opens pre-send.
		int number = (int)SVProtoDatabase.GetSetting("BackFortyOfferSlots");
		for (int i = 0; i < number; i++)
		{
			BackFortySendCell cell = NGUITools.AddChild(SendGrid.gameObject, SendCellPrefab).GetComponent<BackFortySendCell>();
			cell.Setup(this, null, null);
			
			// Cells are named package_0, package_1 and so on.
			cell.name = "package_" + i;
		}		
		
		SendButton.GetComponentInChildren<UIButton>().isEnabled = BackFortyManager.Instance.OutgoingPackages();		
		UIHelper.ForceRepositionGrid(gameObject, SendGrid);
	}
	
	/// <summary>
	/// Opens the item picker for an empty slot. The confirm button and amount buttons stay disabled
	/// and a placeholder replaces the icon until an item is picked.
	/// </summary>
	public void PopulatePreSend(BackFortySendCell cell)
	{		
		VaultPanel.GetComponent<BoxCollider>().enabled = true;
		
		UIButton uiPreSendButton = PreSendButton.GetComponent<UIButton>();
		uiPreSendButton.isEnabled = false;
		
		PreSendAmount.EnableUIButtons(false);
		
		SetItemIcon(PreSendIcon, null);
		PreSendHide.gameObject.SetActive(true);
		
		TweenPanel(SendPanel, PanelTarget.localPosition, PanelTweenDurationOut);
		// The vault slides to x and y zero but keeps its target depth.
		TweenPanel(VaultPanel.transform, new Vector3(0, 0, VaultPanelTarget.localPosition.z), PanelTweenDurationIn);
		TweenPanel(DialPanel, DialPanelIn.localPosition, PanelTweenDurationIn);
		
		PreSendAmount.Value = 0;
		SendItemLabel.text = ZLoc.T("Dialogs", "backforty_SelectItemHint");
		
		VaultPanel.Populate();
		// Each call replaces the handler, so a vault selection fills the slot clicked most
		// recently.
		VaultPanel.OverrideAction = delegate(string selectedItem)
		{
			uiPreSendButton.isEnabled = true;
			PreSendAmount.EnableUIButtons(true);
			
			// An empty selection, or an id missing from the proto database, leaves the slot empty
			// and closes the pre-send view.
			if (string.IsNullOrEmpty(selectedItem))
			{
				cell.FinalizePackage(null);
				
				ClosePreSend();
				return;
			}
			
			Dictionary<string, ProtoInventoryItem> inventoryItems = SVProtoDatabase.GetDataByType<ProtoInventoryItem>();
			if (!inventoryItems.TryGetValue(selectedItem, out ProtoInventoryItem item))
			{
				cell.FinalizePackage(null);
				ClosePreSend();
				return;
			}
			
			SetItemIcon(PreSendIcon, item.Icon);
			PreSendHide.gameObject.SetActive(false);
			
			string text = ZLoc.T2("Dialogs", "backforty_sell_item", new object[]{"itemName", item.GetItemNameToken()});
			SendItemLabel.text = text;
			
			PreSendButton.OnActivateMethod = delegate(SVButtonCallDelegate dispatchingCompnent)
			{																	
				// Stages a package of whatever amount the dial shows when confirm is pressed.
				BackFortyPackage package = BackFortyManager.Instance.CreateOutgoingPackage(selectedItem, PreSendAmount.Value);
				cell.FinalizePackage(package);
				ClosePreSend();
			};
			
			int minAmount = 1;
			int maxAmount = BackFortyManager.Instance.GetLimit(selectedItem);
			
			// Clamps first to 1 through the per-item limit, then to 1 through the available count
			// (held minus staged). Example: limit 20, held 8, staged 3, request 12: 12 stays 12,
			// then becomes 5.
			PreSendAmount.CheckValue = delegate(int oldValue, out int newValue)
			{
				int currentInvSize = InventoryHelper.Currency.GetCount(item.id);
				currentInvSize -= BackFortyManager.Instance.GetOutgoingCount(item.id);
				
				newValue = Mathf.Clamp(oldValue, minAmount, maxAmount);
				newValue = Mathf.Clamp(newValue, 1, currentInvSize);
			};
		
			// Toasts are skipped while another toaster is showing. If the request exceeds the
			// available count, which is below the limit, the inventory toast is shown, except when
			// none is available. Otherwise, a request over the limit gets the limit toast.
			// Example: limit 20, available 5, request 7 gives the inventory toast; limit 3,
			// available 5, request 4 gives the limit toast.
			PreSendAmount.CommitValue = delegate(int oldValue, int newValue)
			{
				if(SVToaster.ActiveToaster == null)
				{
					int currentInvSize = InventoryHelper.Currency.GetCount(item.id);
					currentInvSize -= BackFortyManager.Instance.GetOutgoingCount(item.id);
					
					if (oldValue > currentInvSize && currentInvSize < maxAmount)
					{
						if(currentInvSize != 0)
						{
							ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "Toaster_NoMoreInventoryBackFortySell", new object[]
							{"amount", currentInvSize, "item", item.GetItemName()}),
							2,
							item.Icon
						);
						}
					}
					else if (oldValue > maxAmount)
					{
						ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "Toaster_MaxBackFortySellLimit", new object[]
						{"amount", maxAmount, "item", item.GetItemName()}),
						2,
						item.Icon
					);
					}
				}	
				
				// The label is rewritten with the committed amount each time, toast or not.
				SendItemLabel.text = ZLoc.T2("Dialogs", "backforty_sell_item", new object[]{"itemName", item.GetItemNameToken(newValue)});
			};
			
			// Starts the dial at 1, the minimum the check allows.
			PreSendAmount.Value = 1;					
		};
	}
	
	private void SetItemIcon(UISprite icon, string spriteName)
	{		
		if (icon == null)
		{
			return;
		}
		
		// Sets and shows the icon only when an atlas is found for the sprite name; otherwise it
		// hides the icon.
		UIAtlas atlas = SVUIManager.Instance.GetAtlasForSpriteName(spriteName);
		if (atlas != null)
		{
			icon.atlas = atlas;
			icon.spriteName = spriteName;
			icon.MakePixelPerfect();
			icon.gameObject.SetActive(true);
		}
		else
		{
			icon.gameObject.SetActive(false);
		}
	}
}
