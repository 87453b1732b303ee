using System;

/// <summary>
/// Marks a prefab field; the validator checks the prefab's meshes against the given atlases and
/// vertex limit.
/// </summary>
public class PrefabMeshValidatorAttribute : Attribute
{
	public string[] atlases;
	public int maxVertices;

	public PrefabMeshValidatorAttribute()
	{
	}

	public PrefabMeshValidatorAttribute(int maxVertices)
	{
		this.maxVertices = maxVertices;
	}

	public PrefabMeshValidatorAttribute(string[] atlases, int maxVertices)
	{
		this.atlases = atlases;
		this.maxVertices = maxVertices;
	}
}
