/*
 * Shows the extra trade slot info panel. The body texts are filled with the rental duration in
 * days from a setting, and the button text depends on whether the extra slot FTUE is active. Its
 * BoxCollider is disabled in Awake, enabled by OnOpen, and disabled again when the OK button or
 * the panel itself is tapped; both exits report an event and then call OnClose.
 */
using System;

using Legacy.Wellezo.Zdk.ZLocalization;

using UnityEngine;


public class TradingSellMoreInfo : MonoBehaviour
{
    public UILabel BodyLabel;
    public UILabel RightPanelLabel;

    public UILabel ButtonLabel;

    public SVButtonCallDelegate OkButton;

    public System.Action OnClose;


    void Awake()
    {
        BoxCollider collider = gameObject.GetComponent<BoxCollider>();

        if (collider != null)
        {
            collider.enabled = false;
        }
    }

    void Start()
    {
        // The button handler is attached in Start, so taps before Start do not reach HandleButton.
        OkButton.OnActivateMethod = delegate(SVButtonCallDelegate dispatchingCompnent) { HandleButton(); };

        int extraSlotTradeDays = (int)SVProtoDatabase.GetSetting("SeafaringSlotRentalDurationDays");
        
        if (BodyLabel != null)
        {
            BodyLabel.text = ZLoc.T2("Dialogs", "ExtraSlotsInfoGuide_Body", new object[] { "days", extraSlotTradeDays });
        }

        if (RightPanelLabel != null)
        {
            RightPanelLabel.text = ZLoc.T2("Dialogs", "ExtraSlotsInfoGuide_RightPanel", new object[] { "days", extraSlotTradeDays });
        }
    }

    public void OnOpen()
    {
        if (ButtonLabel != null)
        {
            ButtonLabel.text = ZLoc.T2("Dialogs", SeafarerManager.ExtraSlotFTUE ? "ExtraSlotsInfoGuide_ButtonFree" : "ExtraSlotsInfoGuide_ButtonOK", new object[0]);
        }

        SVGameNotifications.RaiseTradingExtraSlotsMoreInfo("view");

        BoxCollider collider = gameObject.GetComponent<BoxCollider>();

        if (collider != null)
        {
            collider.enabled = true;
        }
    }

    void HandleButton()
    {
        SVGameNotifications.RaiseTradingExtraSlotsMoreInfo("click");

        BoxCollider collider = gameObject.GetComponent<BoxCollider>();

        if (collider != null)
        {
            collider.enabled = false;
        }

        if (OnClose != null)
        {
            OnClose();
        }
    }

    /// <summary>
    /// Handles a tap on the panel outside the button, reported as "close" rather than "click".
    /// </summary>
    void OnClick()
    {
        SVGameNotifications.RaiseTradingExtraSlotsMoreInfo("close");

        BoxCollider collider = gameObject.GetComponent<BoxCollider>();

        if (collider != null)
        {
            collider.enabled = false;
        }

        if (OnClose != null)
        {
            OnClose();
        }
    }
}
