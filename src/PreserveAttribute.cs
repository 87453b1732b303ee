using System;

/// <summary>
/// Marks a class (the game actions built by name from data) that the build's code stripping must
/// keep; with AllMembers, all of its members are kept too.
/// </summary>
[AttributeUsage(AttributeTargets.All, Inherited = false)]
public sealed class PreserveAttribute : Attribute
{
	public bool AllMembers;
}
