using System.ComponentModel;

/// <summary>
/// Writes values of its host view model on the UILabel of its object: the bound properties (an
/// index picks one element of a list property) put into format. It binds again whenever one of
/// the properties changes.
/// </summary>
public class UILabelBinder : UIBinderBase
{
	public BindPropertyIndexPair[] bindProperties = new BindPropertyIndexPair[0];

	public string format = "{0}";

	protected override void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e == null)
		{
			return;
		}
		foreach (BindPropertyIndexPair pair in bindProperties)
		{
			if (pair.property == e.PropertyName)
			{
				CheckAndBind();
				return;
			}
		}
	}

	protected override void OnBind()
	{
		base.OnBind();
		UILabel label = GetComponent<UILabel>();
		if (label == null)
		{
			return;
		}
		object[] values = new object[bindProperties.Length];
		for (int i = 0; i < bindProperties.Length; i++)
		{
			values[i] = GetObjectPropertyValue(bindProperties[i].property, bindProperties[i].bindIndex);
		}
		label.text = string.Format(string.IsNullOrEmpty(format) ? "{0}" : format, values);
	}
}
