/// <summary>
/// Told when the object it sits on becomes polluted or is cleaned.
/// </summary>
public interface IPollutableCallbacks
{
	void OnPolluteChange(bool isPollute);
}
