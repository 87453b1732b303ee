using System;

/// <summary>
/// View model of the tournament reward reel. OnSpinComplete is raised each time a spin of the reel
/// comes to rest.
/// </summary>
public class WCTournament_ReelViewModel : ViewModelBase
{
	public static event Action OnSpinComplete;

	/// <summary>Called (from the reel's animation binding) when a spin has stopped.</summary>
	public void SpinComplete()
	{
		if (OnSpinComplete != null)
		{
			OnSpinComplete();
		}
	}
}
