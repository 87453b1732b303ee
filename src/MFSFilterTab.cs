/*
 * Extends MFSTab with a serialized friend filter value.
 */
using UnityEngine;

public class MFSFilterTab : MFSTab
{
	[SerializeField]
	public MFSMainDialog.FriendFilter Filter;
}
