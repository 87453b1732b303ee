/*
 * Keeps a snapped panel away from the ends of a long grid: with more than maxObjects children
 * captured at Start, a snap to an item is redirected to an index clamped between 2 and count minus
 * 3.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SVSnappedPanel))]
public class SnappedPanelDragController : MonoBehaviour
{
	public GameObject Grid;

	public int maxObjects = 5;

	private List<Transform> _transforms;

	private SVSnappedPanel _snappedPanel;

	private void Start()
	{
		_snappedPanel = GetComponent<SVSnappedPanel>();
		SVEngineNotifications.PanelSnapped += HandlePanelSnapped;
		_transforms = new List<Transform>();
		foreach (Transform item in Grid.transform)
		{
			_transforms.Add(item);
		}
	}

	private void HandlePanelSnapped(GameObject panel, GameObject gameObject)
	{
		if (_transforms.Count > maxObjects)
		{
			int num = _transforms.IndexOf(gameObject.transform);
			if (num < 0)
			{
				return;
			}
			// For example, with 8 items a snap to index 0 selects index 2 and a snap to index 7
			// selects index 5.
			num = Mathf.Clamp(num, 2, _transforms.Count - 3);
			_snappedPanel.SelectedItem = _transforms[num];
		}
	}

	private void OnDestroy()
	{
		SVEngineNotifications.PanelSnapped -= HandlePanelSnapped;
	}
}
