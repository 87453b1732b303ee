/*
 * Card that introduces an object on the game board. Go optionally stores a preference flag, closes
 * the card and pans the camera to the object found by name. Close just closes the card. Every
 * close logs a "close" stat, so the Go path records "close" before "click".
 */
using UnityEngine;
using Wellezo.Core.Util;
using Wellezo.Zdk;

public class GameBoardObjectIntroMOTD : MonoBehaviour, IMotdData
{
	public string GameBoardObjectID;
	/// <summary>
	/// Zoom level passed to the camera focus, 50 unless set on the component.
	/// </summary>
	public int		ZoomLevel = 50;
	public string flagName = string.Empty;
	
    public ProtoMotd MotdData { get; set; }
    public MotdMainDialog MotdMainDialog { get; set; }
	
	void OnGoClick()
	{
		//Set the pref so that it doesn't get resurrected next time
		if(flagName != string.Empty) 
		{
			Legacy.Wellezo.Zdk.Preferences.SetInt(flagName, 1);
		}
		
        CloseAndCameraPan();
		
        StatManager.Instance.TrackCount("hud_clicks", "motd", MotdData.id, "click", 1);
	}

	void OnCloseClick()
	{
		ClosePanel ();
	}

	void CloseAndCameraPan()
	{
		ClosePanel ();

		//Camera pan
		GameObject BoardObjectGO = GameObject.Find(GameBoardObjectID);
		
		// If no object with that name exists in the scene, the card closes without any camera
		// movement.
		if( null == BoardObjectGO )
			return;
		
		// Touch input stays off for the 1-second focus and is turned back on in the completion
		// callback.
		SVRtsCameraController cameraController = Camera.main.GetComponent<SVRtsCameraController>();
		if (cameraController != null) 
		{
			// disable user input
			SVTouchManager.Instance.ProcessInput = false;
			
			// focus
            cameraController.FocusAtLocation(BoardObjectGO.transform.position, ZoomLevel, () => {
				// enable user input
				SVTouchManager.Instance.ProcessInput = true;},
                1.0f,
			false);
		}
	}
	

	public void ClosePanel()
	{
        // Falls back to closing this card's own object when there is no main dialog.
        StatManager.Instance.TrackCount("hud_clicks", "motd", MotdData.id, "close", 1);
        if (this.MotdMainDialog != null)
        {
            SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject);
        }
        else
        {
            SVUIManager.Instance.CloseDialog(gameObject);
        }
	}
}
