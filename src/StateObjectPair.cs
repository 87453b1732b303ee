/// <summary>A state name of a state switch binder.</summary>
[System.Serializable]
public class StateObjectPair
{
	public string state;
}
