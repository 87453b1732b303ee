using System;
using UnityEngine;

/// <summary>
/// The bar of neighbours along the HUD. It tells when it opens (is shown) and closes (is hidden),
/// and whether it is open.
/// </summary>
public class NeighborBar : MonoBehaviour
{
	public static event Action<NeighborBar> OnNeighborBarOpened;

	public static event Action<NeighborBar> OnNeighborBarClosed;

	private static NeighborBar _open;

	public static bool IsOpen()
	{
		return _open != null;
	}

	private void OnEnable()
	{
		_open = this;
		if (OnNeighborBarOpened != null)
		{
			OnNeighborBarOpened(this);
		}
	}

	private void OnDisable()
	{
		if (_open == this)
		{
			_open = null;
		}
		if (OnNeighborBarClosed != null)
		{
			OnNeighborBarClosed(this);
		}
	}
}
