using System;
using UnityEngine;

/// <summary>
/// A neighbour in a row of neighbours: farm name and level. A tap runs the action given at setup
/// with the friend; drags and presses go on to the row's scrollable area.
/// </summary>
public class NeighborCell : MonoBehaviour
{
	public UILabel NameLabel;

	public UILabel LevelLabel;

	public Friend Friend { get; private set; }

	private Action<Friend> _onTap;

	public void Setup(Friend friend, Action<Friend> onTap, GameObject scrollableHitZone)
	{
		Friend = friend;
		_onTap = onTap;
		if (NameLabel != null)
		{
			NameLabel.text = friend != null ? (string.IsNullOrEmpty(friend.FarmName) ? friend.Name : friend.FarmName) : string.Empty;
		}
		if (LevelLabel != null)
		{
			LevelLabel.text = friend != null ? friend.Level.ToString() : string.Empty;
		}
		if (scrollableHitZone != null)
		{
			UIForwardEvents forward = gameObject.GetComponent<UIForwardEvents>();
			if (forward == null)
			{
				forward = gameObject.AddComponent<UIForwardEvents>();
			}
			forward.target = scrollableHitZone;
			forward.onPress = true;
			forward.onDrag = true;
		}
	}

	private void OnClick()
	{
		if (_onTap != null && Friend != null)
		{
			_onTap(Friend);
		}
	}
}
