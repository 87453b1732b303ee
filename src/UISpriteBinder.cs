using System.ComponentModel;

/// <summary>
/// Shows on the UISprite of its object the sprite named by a property of its host view model (an
/// index picks one element of a list property). It binds again whenever the property changes.
/// </summary>
public class UISpriteBinder : UIBinderBase
{
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string bindProperty;

	public int bindIndex = -1;

	public bool makePixelPerfect;

	protected override void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e != null && e.PropertyName == bindProperty)
		{
			CheckAndBind();
		}
	}

	protected override void OnBind()
	{
		base.OnBind();
		UISprite sprite = GetComponent<UISprite>();
		if (sprite != null)
		{
			UIHelper.SetIcon(GetPropertyValue<string>(bindProperty, bindIndex), sprite, makePixelPerfect);
		}
	}
}
