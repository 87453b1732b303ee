using UnityEngine;

/// <summary>
/// Feeds one float to a shader parameter of the object it sits on. SetNewValue stores the value
/// and has the subclass apply it.
/// </summary>
public abstract class BaseShaderParameterController : MonoBehaviour
{
	public float ParameterValue;

	public void SetNewValue(float value)
	{
		ParameterValue = value;
		SetValues();
	}

	protected abstract void SetValues();
}
