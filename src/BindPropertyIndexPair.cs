/// <summary>
/// One view model property a binder reads, with the index of the element to take when the
/// property is a collection (negative for the whole value).
/// </summary>
[System.Serializable]
public class BindPropertyIndexPair
{
	public string property;
	public int bindIndex = -1;
}
