using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A reward that pops off UI objects (an icon and its label on a toaster, say): copies of the
/// objects stay on the doober panel for Lifetime seconds while a doober of the reward flies from
/// them to the HUD. With grant the doober credits the reward; without it the reward is already in
/// the inventory and the doober only shows it.
/// </summary>
public class PopOffDoober : MonoBehaviour
{
	public float Lifetime = 1f;

	private float _age;

	public static PopOffDoober Create(string itemId, int quantity, string description, List<GameObject> sources, bool grant)
	{
		if (SVUIManager.Instance == null)
		{
			return null;
		}
		GameObject parent = SVUIManager.Instance.DooberPanel != null ? SVUIManager.Instance.DooberPanel : SVUIManager.Instance.gameObject;
		PopOffDoober prefab = DooberHelper.Instance != null ? DooberHelper.Instance.popOffPrefab : null;
		GameObject go = prefab != null ? NGUITools.AddChild(parent, prefab.gameObject) : new GameObject("PopOffDoober");
		if (prefab == null)
		{
			go.transform.parent = parent.transform;
		}
		PopOffDoober popOff = go.GetComponent<PopOffDoober>();
		if (popOff == null)
		{
			popOff = go.AddComponent<PopOffDoober>();
		}
		Vector3 from = parent.transform.position;
		if (sources != null && sources.Count > 0)
		{
			from = Vector3.zero;
			foreach (GameObject source in sources)
			{
				GameObject copy = Instantiate<GameObject>(source);
				copy.transform.parent = go.transform;
				copy.transform.position = source.transform.position;
				copy.transform.localScale = source.transform.lossyScale;
				from += source.transform.position;
			}
			from /= sources.Count;
		}
		GameObject doober = UIHelper.DooberReward(itemId, quantity, from, 0, false, false, false, false, true, true, 0f, description);
		if (doober != null)
		{
			doober.GetComponent<SVDoober>().disableGrant = !grant;
		}
		return popOff;
	}

	private void Update()
	{
		_age += Time.deltaTime;
		if (_age >= Lifetime)
		{
			Destroy(gameObject);
		}
	}
}
