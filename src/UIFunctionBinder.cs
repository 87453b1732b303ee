/// <summary>A binder that calls functions of its host view model (bindFunctions, in order) each time it binds.</summary>
public class UIFunctionBinder : UIBinderBase
{
	[BindableProperty(BindableProperty.PropertyType.Function)]
	public string[] bindFunctions = new string[0];

	protected override void OnBind()
	{
		base.OnBind();
		foreach (string function in bindFunctions)
		{
			InvokeFunction(hostViewModel, function);
		}
	}
}
