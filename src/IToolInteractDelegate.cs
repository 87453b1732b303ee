/// <summary>
/// An object a dragged tool acts on. The argument names the tool and count ("id:count"); true
/// means the object accepted it.
/// </summary>
public interface IToolInteractDelegate
{
	bool OnInteract(string tool);
}
