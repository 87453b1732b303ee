using System;

/// <summary>
/// Marks a UI prefab field; the prefab must carry a component of viewModelType.
/// </summary>
public class ProtoUIPrefabValidatorAttribute : Attribute
{
	public bool allowEmpty;
	public Type viewModelType;

	public ProtoUIPrefabValidatorAttribute(bool allowEmpty, Type viewModelType)
	{
		this.allowEmpty = allowEmpty;
		this.viewModelType = viewModelType;
	}
}
