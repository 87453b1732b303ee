/*
 * Card asking the player to follow a social account; the card id decides between the Instagram and
 * Twitter variants. The first click per variant sets a flag and grants a small speedseed reward
 * animation. Each click then schedules a delayed close. Update waits for that time, opens the
 * follow action once and closes the panel.
 */
using UnityEngine;

public class FollowUsMOTD : MonoBehaviour, IMotdData
{
    public UISprite Icon;
    public GameObject FollowButton;

    public ProtoMotd MotdData { get; set; }
    public MotdMainDialog MotdMainDialog { get; set; }

    private const string kSpeedSeed = "speedseed";
    private const int kNumSpeedSeed = 3;
    /// <summary>
    /// Set while a close is scheduled, so further clicks are ignored until the panel is gone.
    /// </summary>
    private bool _closing;
    /// <summary>
    /// Ensures the follow action and close run only once per scheduled close, even though Update
    /// polls every frame.
    /// </summary>
    private bool _closeStarted;
    private float _closeTime;
    private bool _instagram;
    private float _closeDelaySeconds = 1.2f;

    private string GetClickFlag()
    {
        return _instagram ? "FollowUs_Instagram_Clicked" : "FollowUs_Twitter_Clicked";
    }

    private void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        // The id is lowercased so that "Instagram" in any letter case selects that variant.
        _instagram = MotdData.id.ToLower().Contains("instagram");
        if (_instagram)
        {
            UIHelper.SetIcon("instagram-logo-01", Icon);
        }
    }

    private void Update()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        // Fires on the first frame at or after the scheduled time, which is 1.2 seconds after the
        // click by default.
        if (Time.time >= _closeTime && !_closeStarted && _closing)
        {
            _closeStarted = true;
            if (_instagram)
            {
                TwitterManager.Instance.FollowUsOnInstagram(MotdData.id);
            }
            else
            {
                TwitterManager.Instance.FollowUs(MotdData.id);
            }

            ClosePanel();
        }
    }

    private void CloseAfterDelay(float delay)
    {
        _closing = true;
        _closeStarted = false;
        _closeTime = Time.time + delay;
    }


    private void OnOkayClicked()
    {
        if (_closing)
        {
            return;
        }

        // The flag is kept separately per network, so each one grants its 3-seed reward at most
        // once.
        if (InventoryHelper.GetFlag(GetClickFlag()) == 0)
        {
            InventoryHelper.SetFlag(GetClickFlag(), 1);
            UIHelper.DooberReward(kSpeedSeed, kNumSpeedSeed, FollowButton.transform.position, 0, false);
        }

        CloseAfterDelay(_closeDelaySeconds);
    }


    private void OnCloseClick()
    {
        ClosePanel();
    }

    public void ClosePanel()
    {
        var dialogScript = GetComponent<SVDialog>();
        if (dialogScript == null)
        {
            if (this.MotdMainDialog != null)
            {
                SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject);
            }
        }
        else
        {
            SVUIManager.Instance.CloseDialog(this.gameObject);
        }
    }
}
