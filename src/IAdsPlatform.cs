/// <summary>
/// A video ad provider, handed reward-dialog and video-finished callbacks through Init.
/// </summary>
public interface IAdsPlatform
{
	void Init(AdsPlatformManager.ShowRewardDialogDelegate srd, AdsPlatformManager.OnVideoFinishedDelegate ovf);
	void Destroy();
	bool CanShowVideoAd(string slotId);
	void PreCacheAndShowVideoAd(string type);
	void ShowVideoAdPreSetup();
	void NotifyCreditGranted();
}
