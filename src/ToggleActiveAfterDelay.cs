using UnityEngine;

/// <summary>
/// Shows the listed objects after delay seconds; Awake hides them first so they do not appear for a
/// frame before the delay.
/// </summary>
public class ToggleActiveAfterDelay : MonoBehaviour {
	public float delay;
	public GameObject[] gameObjects;
	public bool toggleCollider;

	public bool deactivateAllOnAwake = true;

	void Awake() {
		if(deactivateAllOnAwake) {
			foreach(GameObject go in gameObjects) {
				if(go != null) {
					if(go.activeSelf) {
						go.SetActive(false);
					}
				}
			}
		}
	}

	void Start () {

		bool targetActive = true; 

		foreach(GameObject go in gameObjects) {
			if(go != null) {
				if(go.activeSelf != targetActive) {
					// Only objects still inactive are scheduled, so ones already visible are left
					// alone.
					StartCoroutine(GameHelper.DelayedSetActive(go, true, delay));
				}
				//only necessary for plates that spawn in, because we don't toggle the collider when spawned in...
				if(toggleCollider) {
					// The collider is enabled right away, not after the delay.
					Collider col = go.GetComponent<Collider>();
					if(col != null) {
						col.enabled = targetActive;	
					}
				}
			}
		}

	}

}
