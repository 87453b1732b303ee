/*
 * Parents itself to the main camera and drives a looping clip named Cycle_01 so that one pass
 * lasts cycleLength, fading the alpha of a window glow material in and out. Each frame it reads
 * the clip's normalized time. Near the start it clears the glow and sets the speed. Between
 * startLights and endLights it ramps the alpha up over timeToLightUp, and after endLights it ramps
 * it down. Past 1 it wraps the time and re-arms both fades, and the one timer is shared by both
 * fades.
 */
using UnityEngine;

public class DayNightCycle : MonoBehaviour
{

	private GameObject mainCamera;

	public Animation anim;
	public float cycleLength;

	public Material NightTimeWindowGlow;
	public float startLights;
	public float endLights;
	public float timeToLightUp;

	private float timer = 0f;
	private bool startFadeDone = false;
	private bool endFadeDone = false;

	void Start()
	{
		anim = gameObject.GetComponentInChildren(typeof(UnityEngine.Animation)) as UnityEngine.Animation;
	}

	void Update()
	{
		// Runs each frame until a main camera exists, then attaches this object to it once so it
		// follows the camera.
		if (!mainCamera && Camera.main && Camera.main.gameObject)
		{
			mainCamera = Camera.main.gameObject;
			gameObject.transform.position = mainCamera.transform.position;
			gameObject.transform.rotation = mainCamera.transform.rotation;
			gameObject.transform.parent = mainCamera.transform;
		}

		float normTime = anim.GetComponent<Animation>()["Cycle_01"].normalizedTime;
		if (normTime < 0.05f)
		{
			NightTimeWindowGlow.SetColor("_TintColor", new Color(1, 1, 1, 0.0f));
			// Example: a 10 second clip with cycleLength 600 plays at 1/60 speed, so one cycle
			// lasts 600 seconds.
			anim.GetComponent<Animation>()["Cycle_01"].speed = anim.GetComponent<Animation>()["Cycle_01"].length / cycleLength;
		}
		if (normTime >= startLights && normTime <= endLights && startFadeDone == false)
		{
			if (timer <= timeToLightUp)
			{

				// Alpha climbs from 0 to 1 as timer reaches timeToLightUp, but only on frames
				// where the normalized time is still inside the start window.
				NightTimeWindowGlow.SetColor("_TintColor", new Color(1, 1, 1, timer / timeToLightUp));
				timer += Time.deltaTime;
			}
			else
			{
				startFadeDone = true;
				timer = 0;
			}
		}
		if (normTime >= endLights && endFadeDone == false)
		{
			if (timer <= timeToLightUp)
			{

				NightTimeWindowGlow.SetColor("_TintColor", new Color(1, 1, 1, 1 - (timer / timeToLightUp)));
				timer += Time.deltaTime;
			}
			else
			{
				endFadeDone = true;
				timer = 0;
			}
		}
		if (normTime >= 1f)
		{
			// Subtracting 1 carries the overshoot into the next cycle instead of snapping to 0.
			anim.GetComponent<Animation>()["Cycle_01"].normalizedTime = normTime - 1f;
			endFadeDone = false;
			startFadeDone = false;
		}
	}
}
