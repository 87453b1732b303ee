/// <summary>Something its owner updates each frame by calling CustomUpdate.</summary>
public interface IUpdateable
{
	void CustomUpdate();
}
