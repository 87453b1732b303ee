/*
 * Shows the screenshot captured by the share panel in a UITexture and shares it on request.
 * HandleShare starts a coroutine that writes the texture as a PNG under persistent data. The
 * coroutine then passes the file path and localized texts to SharePanel along with a registered
 * completion callback. _isBusySharing blocks a second share until the coroutine ends, and a
 * completed share is tracked as a stat.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using Legacy.Wellezo.Zdk;
using Legacy.Wellezo.Zdk.ZLocalization;

public class ScreenShotShareViewModel : ViewModelBase
{
	private const string SCREENSHOT_SAVE_FILENAME_SETTING = "ScreenshotSaveFileName";
	public UnityEngine.Texture2D _screenshot;
	private bool _isBusySharing;
	private string _screenshotPath = string.Empty;

	public UITexture uiTexture;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent,models);
	
		_screenshot = SharePanelScreenCapture.Instance.ScreenshotTexture;
	
		if (_screenshot != null)
			Display();
		else{
			return;
		}
	}

	void Display()
	{
		UnityEngine.Shader shader = UnityEngine.Shader.Find("Unlit/Transparent Colored ETCAlpha");

		// For example, a widget 300 high over a 1200-high screenshot gives 300/600 = 0.5, so a
		// widget 400 wide becomes 200 wide; the new width scales the widget's own width, not the
		// screenshot's.
		float scaleVal = (float)(uiTexture.height) / (float)(_screenshot.height/2) ;
		float newWidthVal = scaleVal * uiTexture.width ;

		uiTexture.width = (int)newWidthVal;
		// A new material with the shader found above carries the screenshot, and the widget's main
		// texture is pointed at the same texture.
		uiTexture.material = new UnityEngine.Material (shader);
		uiTexture.material.mainTexture = _screenshot;
		uiTexture.mainTexture = uiTexture.material.mainTexture;
	}

	public void HandleShare()
	{
		if (_isBusySharing)
		{
			return;
		}

		if (_screenshot != null)
			StartCoroutine(DoShare());
	}

	System.Collections.IEnumerator DoShare()
	{
		_isBusySharing = true;
		yield return StartCoroutine(TrySaveScreenshotToFile());

		// An empty path means saving failed or no file name was configured, so nothing is shared.
		if (!string.IsNullOrEmpty(_screenshotPath))
		{
			string socialMessage = SocialManager.Instance.FarmName;
			string shareText = ZLoc.T2("Dialogs", "SharePanel_Generic_ShareText");
			string twitterShareText = ZLoc.T2("Dialogs", "SharePanel_Twitter_ShareText");

			string asyncCallbackId = WellezoCallbackHelper.AddCallbackObjectToCallbackDictionary(OnShareCompleteCallback);

			SharePanel.ShareImageAndTextAndLink(_screenshotPath, shareText, twitterShareText, asyncCallbackId);
		}

		_isBusySharing = false;
	}

	System.Collections.IEnumerator TrySaveScreenshotToFile()
	{
		SaveScreenshotToFile();
		yield return null;
	}

	public void SaveScreenshotToFile()
	{
		string screenshotFolderPath = SharePanel.GetShareImagePath();

		if (!Directory.Exists(screenshotFolderPath))
			Directory.CreateDirectory(screenshotFolderPath);

		try
		{
			try
			{
				// disabling teh media scanner so the screenshots never show up in a user's gallries
				string noMediaPath = System.IO.Path.Combine(screenshotFolderPath, ".nomedia");
				// The marker file goes into the share image folder, and any failure to write it is
				// swallowed so that saving continues.
				if (!System.IO.File.Exists(noMediaPath))
				{
					System.IO.File.WriteAllText(noMediaPath, string.Empty);
				}
			}
			catch (System.Exception) 
			{
				// the file create permissions have not been granted at this point, but the directory can't do anything without it
			}

			string fileName = SVProtoDatabase.GetSetting(SCREENSHOT_SAVE_FILENAME_SETTING).stringValue;

			// filename could not be found in the DB
			if (string.IsNullOrEmpty(fileName))
				return;

			// The PNG is written under persistentDataPath rather than into the share folder
			// prepared above; the variable is reused to hold the file path.
			screenshotFolderPath = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, fileName + ".png");

			byte[] pngData = _screenshot.EncodeToPNG();
			System.IO.File.WriteAllBytes(screenshotFolderPath, pngData);

			// The path is set only after the write succeeds, so an exception leaves any earlier
			// path in place.
			_screenshotPath = screenshotFolderPath;
		}
		catch (System.Exception e)
		{
			SVDebugLog.SplunkLog("Encountered exception while saving screenshot to file: " + e.Message);
		}
	}

	private void OnShareCompleteCallback(Dictionary<string, object> data, string errorMessage)
	{
		bool completed = false;
		string activityType = string.Empty;
		if (data != null)
		{
			// Only a true completed flag is tracked as a stat; errorMessage is not read.
			completed = data.GetOrDefault("completed", false);
			activityType = data.GetOrDefault("activityType", string.Empty);
			
			if (completed == true)
			{
				StatManager.Instance.TrackCount("game_actions", "social_sharing", "screenshot", "share", "click", activityType, 1);
			}
		}
	}
}
