/// <summary>How often a view model property marked [Observe] is checked for a new value.</summary>
public enum ObserveFrequency
{
	Frame,
	Second,
	Minute
}
