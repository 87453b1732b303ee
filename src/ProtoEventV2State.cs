/// <summary>
/// How much of an event's data is present: a stripped event keeps only what its cleanup needs and
/// is never run.
/// </summary>
public enum ProtoEventV2State
{
	Full,
	Stripped
}
