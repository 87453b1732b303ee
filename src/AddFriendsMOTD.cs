/*
 * Message-of-the-day card whose call-to-action queues the social center dialog and then
 * initializes it with the recommended_friends argument.
 */
using UnityEngine;

public class AddFriendsMOTD : GenericMOTDViewModel
{
  public AddFriendsMOTD()
  {
  }

  public void OnCallToActionClick()
  {
    SVUIManager.Instance.QueueCustomDialog<SocialCenterDialog>(
      delegate(GameObject dialog, object data)
      {
        // Both null checks skip the initialization silently when the dialog object or its
        // component is missing.
        if (dialog != null)
        {
          SocialCenterDialog socialCenterDialog = dialog.GetComponent<SocialCenterDialog>();
          if (socialCenterDialog != null)
          {
            socialCenterDialog.Initialize(null, new object[] { "recommended_friends" });
          }
        }
      }
    );
  }
}
