using System;

/// <summary>
/// View model of the tournament reward reel. OnSpinComplete reports a spin of the reel coming to
/// rest.
/// </summary>
public class WCTournament_ReelViewModel : ViewModelBase
{
	public static event Action OnSpinComplete;
}
