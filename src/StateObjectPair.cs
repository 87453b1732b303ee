/// <summary>A state name paired with what a state switch binder shows in that state.</summary>
[System.Serializable]
public class StateObjectPair
{
	public string state;
	public UnityEngine.GameObject target;
}
