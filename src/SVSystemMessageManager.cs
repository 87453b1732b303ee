/*
 * Shows blocking system dialogs (forced upgrade, server-driven messages, a COPPA warning and
 * account suspension). Each is an enumerable that a caller steps through like a coroutine; it
 * yields null while its dialog is up. Settings keys get a platform suffix. Every dialog raises
 * OnSystemMessageEvent with "view" when it opens and "accept" when its button is pressed. The
 * upgrade, COPPA and suspension enumerations never end, so whatever steps them stays on that
 * dialog. The suspension button also opens a support page whose path carries device data encoded
 * against a fixed character key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk;
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

public static class SVSystemMessageManager
{
    /// <summary>
    /// The Conditional attribute removes every call unless DIAG is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DIAG")]
    private static void Diag(string format, params object[] args)
    {
    }

    public enum SystemMessageType
    {
        ForceUpgrade,
        ForceUpgradeForCloudSync,
        SystemMessage,
        SystemMessageBlock,
        COPPAWarning,
        Suspended,
    }

    public delegate void SystemMessageEvent(string eventType, SystemMessageType messageType, long minRequiredAppVersion);
    /// <summary>
    /// eventType is "view" when a dialog opens and "accept" when its button is pressed. The version
    /// argument is 0 for COPPA and suspension.
    /// </summary>
    public static event SystemMessageEvent OnSystemMessageEvent = null;
    
    /// <summary>
    /// This flag lasts for the whole process, so the upgrade dialog opens at most once across
    /// repeated checks.
    /// </summary>
    static bool hasShownForceUpgrade = false;

    public static IEnumerable<object> CheckForSystemMessages()
    {
		string zrtSuffix = GetZRTSuffix();
		if (zrtSuffix == null)
		{
            yield break;
        }

        // Yields nothing when the runtime switch for this platform is off.
        bool enabled = SVZRuntime.GetOrDefault("SystemMessageEnabled" + zrtSuffix, false);
        if(!enabled)
        {
            yield break;
        }

        int minimumRequiredAppVersion = (int)SVProtoDatabase.GetSetting("ForceUpgradeMinAppVersion" + zrtSuffix);
        // When this call opens the upgrade dialog, this inner enumeration never ends, and the
        // message switch below is never reached.
        foreach (object o in ShowForceUpgrade(
            SystemMessageType.ForceUpgrade, minimumRequiredAppVersion, WellezoConstants.AppVersionRequiredByForcedUpdate))
        {
            yield return o;
        }

        // The default "FORCE_UPGRADE", and any type other than the two message types, end the
        // check with no further dialog.
        string messageTypeString = SVZRuntime.GetOrDefault("SystemMessageType" + zrtSuffix, "FORCE_UPGRADE");
        string systemMessageText = SVZRuntime.GetOrDefault("SystemMessageText" + zrtSuffix, "Default System Message");

        switch (messageTypeString)
        {
            case "SYSTEM_MESSAGE":
                foreach (object o in ShowSystemMessage(systemMessageText, false, minimumRequiredAppVersion))
                {
                    yield return o;
                }
                yield break;
            case "SYSTEM_MESSAGE_BLOCK":
                foreach (object o in ShowSystemMessage(systemMessageText, true, minimumRequiredAppVersion))
                {
                    yield return o;
                }
                yield break;
            default:
                yield break;
        }
    }
    
    private static string GetZRTSuffix()
    {
        // This suffix is added to every platform-specific setting and runtime key.
        string suffix = "Android";

		return suffix;
    }

#region Force Upgrade
    public static IEnumerable<object> ShowForceUpgrade()
    {
        string zrtSuffix = GetZRTSuffix();
        if (zrtSuffix == null)
        {
            yield break;
        }

        int minimumRequiredAppVersion = (int)SVProtoDatabase.GetSetting("ForceUpgradeMinAppVersion" + zrtSuffix);
        foreach (object o in ShowForceUpgrade(
            SystemMessageType.ForceUpgrade, minimumRequiredAppVersion, WellezoConstants.AppVersionRequiredByForcedUpdate))
        {
            yield return o;
        }
    }

    public static IEnumerable<object> ShowForceUpgrade(SystemMessageType type, long versionNeeded, long versionWeActuallyHave)
    {
        // Once the dialog has been shown, later calls yield nothing and end at once.
        if(!hasShownForceUpgrade)
        {
            if(versionNeeded > versionWeActuallyHave)
            {
                hasShownForceUpgrade = true;
                
                string Title = ZLoc.T("Dialogs", "SystemMessage_ForceUpgrade_Title");
                string Description = ZLoc.T("Dialogs", "SystemMessage_ForceUpgrade_Description");
                string ActionButtonText = ZLoc.T("Dialogs", "SystemMessage_ForceUpgrade_ButtonText");

                SVGenericMultifunctionDialog dialog = SVGenericMultifunctionDialog.Open(Title, Description, ActionButtonText);
                dialog.SetButtonCallbacks(() => HandleForceUpgradeCallback(type, versionNeeded));
                // With the close button, outside taps and hardware back all disabled, the store
                // button is the only action, and it leaves the dialog open.
                dialog.ShowCloseButton = false;
                dialog.DismissOnAnyButton = false;
                dialog.DismissOnFocusOutside = false;
                dialog.HardwareBackButtonMessage = () => {};

                if (OnSystemMessageEvent != null)
                {
                    OnSystemMessageEvent("view", type, versionNeeded);
                }

                // Yields forever, so the caller stays on the dialog.
                while (true)
                {
                      yield return null;
                }
            }
        }
    }
    
    private static void HandleForceUpgradeCallback(SystemMessageType type, long versionNeeded)
    {
        // A runtime override of the store URL takes the place of the database setting.
        Application.OpenURL(SVZRuntime.GetOrDefault("AndroidMarketURL", SVProtoDatabase.GetSetting("AndroidMarketURL").stringValue));

        if(OnSystemMessageEvent != null)
        {
            OnSystemMessageEvent("accept", type, versionNeeded);
        }
    }
#endregion

#region System Message / Block Message
    private static IEnumerable<object> ShowSystemMessage(string message, bool block, int minimumRequiredAppVersion)
    {
        string Title = ZLoc.T("Dialogs", block ? "SystemMessage_Block_Title" : "SystemMessage_Title");
        string Description = message;
        string ActionButtonText = ZLoc.T("Dialogs", block ? "SystemMessage_Block_ButtonText" : "SystemMessage_ButtonText");
        
        // The closure captures done. The same callback fills both callback slots of
        // SVGenericDialog.Open, so either path ends the wait below.
        bool done = false;
        Action callback = () =>
            {
                done = true;
                HandleSystemMessageCallback(block, minimumRequiredAppVersion);

                if (block)
                {
                    // A blocking message requests quit only after the accept event has been
                    // raised.
                    Application.Quit();
                }
            };

        SVGenericDialog.Open(Title, Description, ActionButtonText, callback, callback);

        if (OnSystemMessageEvent != null)
        {
            OnSystemMessageEvent("view", block ? SystemMessageType.SystemMessageBlock : SystemMessageType.SystemMessage, minimumRequiredAppVersion);
        }

        while (!done)
        {
            yield return null;
        }
    }
    
    private static void HandleSystemMessageCallback(bool block, int minimumRequiredAppVersion)
    {
        if(OnSystemMessageEvent != null)
        {
            OnSystemMessageEvent("accept", block ? SystemMessageType.SystemMessageBlock : SystemMessageType.SystemMessage, minimumRequiredAppVersion);
        }
    }
#endregion

#region COPPA Warning
    public static IEnumerable<object> ShowCOPPAWarning()
    {
        string Title = ZLoc.T("Dialogs", "SystemMessage_COPPAWarning_Title");
        string Description = ZLoc.T("Dialogs", "SystemMessage_COPPAWarning_Description");

        SVGenericMultifunctionDialog dialog = SVGenericMultifunctionDialog.Open(Title, Description);
        // The dialog has no close button and ignores outside taps; its button requests quit.
        dialog.SetButtonCallbacks(() => HandleCOPPAWarningCallback());
        dialog.ShowCloseButton = false;
        dialog.DismissOnFocusOutside = false;

        if (OnSystemMessageEvent != null)
        {
            OnSystemMessageEvent("view", SystemMessageType.COPPAWarning, 0);
        }

        while (true)
        {
            yield return null;
        }
    }
    
    private static void HandleCOPPAWarningCallback()
    {
        // Quit is requested before the accept event is raised.
        Application.Quit();

        if (OnSystemMessageEvent != null)
        {
            OnSystemMessageEvent("accept", SystemMessageType.COPPAWarning, 0);
        }
    }
    #endregion

    #region Account Suspended
    public static IEnumerable<object> ShowAccountSuspended()
    {
        SVDebugLog.SplunkLog("Suspended", "Showing Dialog");

        string Title = ZLoc.T("Dialogs", "SystemMessage_Suspended_Title");
        string Description = ZLoc.T("Dialogs", "SystemMessage_Suspended_Description");
        string ButtonText = ZLoc.T("Dialogs", "SystemMessage_Suspended_ButtonText");

        SVGenericMultifunctionDialog dialog = SVGenericMultifunctionDialog.Open(Title, Description, ButtonText);
        dialog.SetButtonCallbacks(() => HandleSuspendedCallback());
        dialog.ShowCloseButton = false;
        dialog.DismissOnFocusOutside = false;
        dialog.HardwareBackButtonMessage = () => {};

        if (OnSystemMessageEvent != null)
        {
            OnSystemMessageEvent("view", SystemMessageType.Suspended, 0);
        }

        while (true)
        {
            yield return null;
        }
    }

    private static void HandleSuspendedCallback()
    {
        Application.Quit();

        if (OnSystemMessageEvent != null)
        {
            OnSystemMessageEvent("accept", SystemMessageType.Suspended, 0);
        }
        // The support page opens after the quit request and the accept event.
        ShowPlayerSupportPage();
    }

    public static void ShowPlayerSupportPage()
    {
        string url = "https://playersupport.example/prod/cs/";
        // A runtime override replaces the default support address.
        url = SVZRuntime.GetOrDefault("PlayerSupportURL", url);
        
        // The encoded device data is added straight onto the base URL, and "?locale=" plus the
        // locale code follows after it.
        url += ConstructQueryString(GetDeviceData());
        url = url + "?locale=" + WellezoConstants.LocaleCode;

        Application.OpenURL(url);
    }

    private static string ConstructQueryString(Dictionary<string, object> _deviceData)
    {
        string queryStr = string.Empty;
        
        // Each entry adds "key/value/" in the dictionary's enumeration order; "sn" adds "sn/24/"
        // before encoding. A null dictionary gives an empty string.
        if (_deviceData != null)
        {
            foreach (string key in _deviceData.Keys)
            {
                queryStr = queryStr + key + "/" + WellezoConvert.ToStringInvariant(_deviceData[key]) + "/";
            }
            
            if (queryStr != null)
            {
                queryStr = EncryptURL(queryStr);
            }
        }
        return queryStr;
    }

    /// <summary>
    /// For key length k, each character code c becomes the decimal value of c / k (left out when it
    /// is 0) followed by key[c % k]. With k = 30, '/' (47) becomes "1" then key[17], and '2' (50)
    /// becomes "1" then key[20].
    /// </summary>
    private static string EncryptURL(string rawQueryString)
    {
        string key = "URL_ENCRYPTION_KEY_PLACEHOLDER";
        int keyLength = key.Length;
        int intCharAtAscii;
        int asciiCalculaterA;
        int asciiCalculaterB;
        char charAtString;
        char charAtKey;
        string tmp1 = string.Empty;

        for (int i = 0; i < rawQueryString.Length; i++)
        {
            charAtString = rawQueryString[i];
            intCharAtAscii = Convert.ToInt32(charAtString);
            // Adding k before the modulo does not change the result for codes of 0 or more, so
            // this equals c % k.
            asciiCalculaterA = (intCharAtAscii + keyLength) % keyLength; 
            asciiCalculaterB = intCharAtAscii / keyLength; 
            charAtKey = key[asciiCalculaterA];
            if ( asciiCalculaterB == 0 )
            {
                tmp1 += WellezoConvert.ToStringInvariant(charAtKey);
            }
            else
            {
                tmp1 = tmp1 + WellezoConvert.ToStringInvariant(asciiCalculaterB) + WellezoConvert.ToStringInvariant(charAtKey);
            }
        }
        return tmp1;
    }
    
    private static Dictionary<string, object> GetDeviceData()
    {
        // layoutid, targetid and sn are fixed values. clientos and clientosver both carry the full
        // operating system string.
        Dictionary<string, object> tmp = new Dictionary<string, object>();
        string layoutId = "2";
        string targetId = "3";
        string serverNumber = WellezoConvert.ToStringInvariant(24);
        string userId = WellezoConvert.ToStringInvariant(SVGameManager.PlayerID);
        
        tmp ["gameid"] = WellezoConstants.AppId;
        tmp ["sn"] = serverNumber;
        tmp ["uid"] = userId;
        tmp ["locale"] = WellezoConstants.LocaleCode;
        tmp ["layoutid"] = layoutId;
        tmp ["deviceid"] = WellezoConstants.DeviceName;
        tmp ["devicemodel"] = SVPlugin.GetModel();
        tmp ["ts"] = WellezoConvert.ToStringInvariant(SVTime.CurrentUnix());
        tmp ["clientos"] = SystemInfo.operatingSystem;
        tmp ["clientosver"] = SystemInfo.operatingSystem;

        string gameBuildDate = "NA";
        // Without a loaded manifest, the build date stays "NA". Otherwise the build time is read
        // as DateTime ticks, and slashes become dashes so the date adds no separators to the
        // slash-delimited string.
        if(SVAssetManager.LoadedManifest != null)
        {
            gameBuildDate = new DateTime(SVAssetManager.LoadedManifest.BuildTime).ToString();
            gameBuildDate = gameBuildDate.Replace("/", "-");
        }

        tmp ["gamebuildver"] = SVPlugin.GetBundleVersion() + "," + gameBuildDate;
        // The resolution is written as width x height, as in "1080x1920".
        tmp ["resolution"] = WellezoConvert.ToStringInvariant(SVUIHelper.NativeResolution.width) + "x" + WellezoConvert.ToStringInvariant(SVUIHelper.NativeResolution.height);
        tmp ["targetid"] = targetId;

        return tmp;
    }
#endregion
}
