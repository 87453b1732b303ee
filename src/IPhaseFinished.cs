using System;

/// <summary>
/// A component that finishes a startup phase on its own time (the loading screen): the one
/// waiting for it sets Finished, and the component calls it once the phase is over.
/// </summary>
public interface IPhaseFinished
{
	Action Finished { get; set; }
}
