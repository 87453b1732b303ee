/// <summary>
/// An object updated through GameUpdateBehaviour instead of its own Update: it registers its
/// CustomUpdate there and removes it again.
/// </summary>
public interface ICustomUpdate
{
	void RegisterForUpdate();
	void UnregisterForUpdate();
	void CustomUpdate();
}
