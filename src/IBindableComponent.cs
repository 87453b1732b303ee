/// <summary>
/// A component that takes a bound view model value directly.
/// </summary>
public interface IBindableComponent
{
	void BindProperty(object propertyValue);
}
