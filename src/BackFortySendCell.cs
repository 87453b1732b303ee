/*
 * Shows one outgoing-package slot in the send dialog. FinalizePackage stores a package or null and
 * switches between the empty group and the icon, count and background. Clicking an empty slot asks
 * the owning dialog to open its item picker. A filled slot calls the unload callback if one was
 * given, and otherwise shows a tooltip naming the web farm.
 */
using System;
using UnityEngine;

public class BackFortySendCell : MonoBehaviour 
{	
	public UISprite ItemIcon;
	public UILabel Count;
	public GameObject Background;
	public GameObject EmptyGroup;
	public SVTooltip TooltipPrefab;
	public GameObject TooltipContainer;
	
	private BackFortyPackage _package;
	
	private BackFortyDialog _dialog;
	
	private SVTooltip _tooltip;
	
	/// <summary>
	/// Callback for filled slots; BackFortyDialog passes null, so its filled slots show the tooltip
	/// instead.
	/// </summary>
	private event Action<BackFortyPackage, GameObject> _unload;
	 
	public void Setup(BackFortyDialog dialog, BackFortyPackage package, Action<BackFortyPackage, GameObject> unload)
	{
		this._dialog = dialog;
		this._unload = unload;
		FinalizePackage(package);
	}
	
	private void OnDestroy() 
	{
		// Hides any open tooltip when the cell is destroyed.
		HideTooltip();	
	}
	
	public void ShowTooltip()
	{
		if (_package != null && TooltipPrefab != null && TooltipContainer != null)
		{
			string text = Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2("Dialogs", "backforty_sendtooltip", new object[]
			{"playerName",BackFortyManager.Instance.webFarmName}
			);
			_tooltip = SVTooltip.AddTooltip(TooltipContainer, TooltipPrefab.gameObject, text);
		}
	}
	
	public void HideTooltip()
	{
		if (_tooltip != null)
		{
			_tooltip.Hide();
			_tooltip = null;
		}
	}
	
	public void FinalizePackage(BackFortyPackage package)
	{
		_package = package;
		
		SetupItem();
			
		if (_package == null)
		{
			SetEmpty();
		}
		else 
		{
			SetAvailable();
		}
	}
	
	private void SetupItem()
	{
		if (_package != null)
		{		
			ProtoInventoryItem item = ItemManager.Instance.GetItem(_package.itemId);
			// An unknown item id leaves the icon and count as they were.
			if (item == null)
			{
				return;
			}
			
			Count.text = _package.amount.ToStringInvariant();
			UIHelper.SetIcon(item.Icon, ItemIcon);
		}
	}
	
	private void SetEmpty()
	{
		HideAll(false);
		if (EmptyGroup != null)
		{
			EmptyGroup.SetActive(true);
		}
	}
	
	private void SetAvailable()
	{
		HideAll();
	}
	
	/// <summary>
	/// The default true shows icon, count and background; SetEmpty passes false to hide them, then
	/// shows the empty group.
	/// </summary>
	private void HideAll(bool showItemInfo = true)
	{
		if (EmptyGroup != null)
		{
			EmptyGroup.SetActive(false);
		}
		
		ItemIcon.gameObject.SetActive(showItemInfo);
		Count.gameObject.SetActive(showItemInfo);
		if (Background != null)
		{
			Background.SetActive(showItemInfo);
		}
	}
	
	private void OnClick()
	{
		if (_package == null)
		{
			if (_dialog != null)
			{
				_dialog.PopulatePreSend(this);	
			}
		}
		else if (_unload != null)
		{
			_unload(_package, ItemIcon.gameObject);
		}
		else
		{
			ShowTooltip();
		}
	}
}
