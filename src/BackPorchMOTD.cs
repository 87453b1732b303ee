/*
 * MOTD card that closes itself and, outside the back porch first-time flow, focuses the camera on
 * the Farmhouse_01 object. Start records whether that flow is active. While it is, tap-outside is
 * disabled and the close button acts like the go button, so the card cannot be dismissed without
 * going on.
 */
using UnityEngine;

public class BackPorchMOTD : MonoBehaviour, IMotdData
{
		public ProtoMotd MotdData { get; set; }
		public MotdMainDialog MotdMainDialog { get; set; }
		/// <summary>
		/// Set once in Start, so later changes to the flow state do not change how the close button
		/// behaves.
		/// </summary>
		private bool forcedFlow = false;
		
		void Start()
		{
				forcedFlow = BackPorchManager.IsFtueActive ();
				if (forcedFlow) {
						UIHelper.DisableTapOutside (this.MotdMainDialog.gameObject);
				}
		}

		void OnGoClick()
		{
				CloseAndOpenBackPorch();
		}
		
		void OnCloseClick()
		{
				if (forcedFlow) {
						CloseAndOpenBackPorch ();
				} else {
						ClosePanel();
				}
		}
		
		void CloseAndOpenBackPorch()
		{
				ClosePanel();
				if(!BackPorchManager.IsFtueActive()) {
						GameObject houseGameObject = GameActionUtils.FindObjectByName("Farmhouse_01");
				if (houseGameObject != null) {
						float zoomDistance = SVRtsCameraController.GetNonNormalizedDistance (1.0f);
						SVRtsCameraController.FocusCameraAt (houseGameObject.transform.position, zoomDistance, null, 2f, false);
				}
				}

		}
		
		public void ClosePanel()
		{
				if (MotdMainDialog != null) {
						SVUIManager.Instance.CloseDialog (this.MotdMainDialog.gameObject, false);
				} else {
						SVUIManager.Instance.CloseDialog (this.gameObject, false);
				}
		}
}
