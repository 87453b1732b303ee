using UnityEngine;

/// <summary>
/// Empty component; Awake does nothing.
/// </summary>
public class XamarinRuntime : MonoBehaviour {

	// Use this for initialization
	void Awake () {


	}
}
