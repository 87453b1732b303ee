/*
 * Generic MOTD card that tracks click and close stats. Assigning the main dialog also scales the
 * configured transform and disables the HUD-hiding component. A click records its stat and sets a
 * flag so that the destroy handler does not also record a close.
 */
using UnityEngine;
using System;

public class DialogMOTD : MonoBehaviour, IMotdData
{
    public Transform scaleTransform;
    public float scaleAmount;
    public HideHud hideHud;

    public string defaultMotdId;

    public ProtoMotd MotdData { get; set; }

    private MotdMainDialog motdMainDialog;
    public MotdMainDialog MotdMainDialog
    {
        get
        {
            return motdMainDialog;
        }

        set
        {
            motdMainDialog = value;

            // Scaling multiplies the current scale, so each assignment scales again. With
            // scaleAmount 0.5, two assignments leave a quarter of the size.
            if (scaleTransform != null)
            {
                Vector3 scale = scaleTransform.localScale;
                scale *= scaleAmount;
                scaleTransform.localScale = scale;
            }

            if(hideHud != null)
            {
                hideHud.enabled = false;
            }
        }
    }
	
    private bool cta;
    
    void OnDestroy()
    {
        // A close is counted only when the card was not clicked and its MOTD is the main dialog's
        // selected one.
        if ((this != null) && !cta)
        {
            //track close
            if ((this.MotdData != null) && (MotdMainDialog.SelectedMotdId == this.MotdData.id))
            {
                StatManager.Instance.TrackCount("hud_clicks", "motd", this.MotdData.id, "close", 1);
            }
        }
    }

	void OnClick()
	{
        // Falls back to defaultMotdId when no data is set. No click is tracked if both are empty.
        string id = (this.MotdData != null) ? this.MotdData.id : defaultMotdId;
        if (! String.IsNullOrEmpty(id))
        {
            StatManager.Instance.TrackCount("hud_clicks", "motd", id, "click", 1);
        }

        cta = true;
        ClosePanel();
	}
	
    public void ClosePanel()
    {
		
        SVDialog dialog = this.GetComponent<SVDialog>();
        if (dialog == null)
        {
            if (this.MotdMainDialog != null)
            {
                SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject, false);
            }
        }
        else
        {

            SVUIManager.Instance.CloseDialog(this.gameObject, false);
        }
    }
}
