/*
 * Reads the Android build serial through the Java bridge and returns an empty string when none is
 * reported.
 */
using UnityEngine;

public class SVSystemInfo
{
	public static string deviceUniqueIdentifier
    {
        get 
		{ 
			AndroidJavaObject JObj = new AndroidJavaObject("android.os.Build");
			string serialNumber = JObj.GetStatic<string>("SERIAL");
			return (!string.IsNullOrEmpty(serialNumber)) ? serialNumber : string.Empty;
		}
    }

}
