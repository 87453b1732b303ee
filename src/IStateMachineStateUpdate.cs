/// <summary>A state machine state that its owner updates each frame while it is current.</summary>
public interface IStateMachineStateUpdate
{
	void Update();
}
