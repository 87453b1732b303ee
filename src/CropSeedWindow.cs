using System;

/// <summary>
/// View model of the window of seeds or crops shown beside a plot. CropWindowDestroyed tells the
/// tools dragged from it that it is gone.
/// </summary>
public class CropSeedWindow : ViewModelBase
{
	public static event Action CropWindowDestroyed;

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (CropWindowDestroyed != null)
		{
			CropWindowDestroyed();
		}
	}
}
