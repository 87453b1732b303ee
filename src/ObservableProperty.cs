using System.Reflection;

/// <summary>A property a view model observes, with the value it had at the last check.</summary>
public struct ObservableProperty
{
	public PropertyInfo propInfo;
	public ObserveFrequency freq;
	public bool alwaysNew;
	public object lastValue;

	public ObservableProperty(PropertyInfo propInfo, ObserveFrequency freq, bool alwaysNew)
	{
		this.propInfo = propInfo;
		this.freq = freq;
		this.alwaysNew = alwaysNew;
		this.lastValue = null;
	}
}
