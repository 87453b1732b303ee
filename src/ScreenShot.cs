/*
 * Saves a numbered PNG of the screen whenever takeShot is set, then clears the flag; capture frame
 * rate is fixed at Start.
 */
using UnityEngine;
using System.IO;

public class ScreenShot : MonoBehaviour {
	public bool takeShot=false;
	public string folder = "Screenshots";
	int shotNumber=0;
	public int frameRate= 25;
	public int sizeMultiplier = 1;
	
	void Start() {
		Time.captureFramerate = frameRate;
		
		if (!Directory.Exists(folder)) {
			Directory.CreateDirectory(folder);
		}
	}
	
	void Update () {
		if (takeShot == true)
		{
			shotNumber++;
			// {1:D02} pads to two digits: shot 7 gives screenshot_07.png, shot 123 gives
			// screenshot_123.png.
			string name = string.Format("{0}/screenshot_{1:D02}.png", folder,
			                            shotNumber );
			Application.CaptureScreenshot(name, sizeMultiplier);
			takeShot = false;
		}
	}
}
