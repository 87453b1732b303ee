using UnityEngine;

/// <summary>
/// Writes the parameter value to this object's renderers through a property block, so objects
/// sharing a material each keep their own value.
/// </summary>
public class InstancedMaterialParameterController : BaseShaderParameterController
{
	public string ShaderProperty;

	private MaterialPropertyBlock _block;

	public void SetShaderProperty(string shaderProperty)
	{
		ShaderProperty = shaderProperty;
		SetValues();
	}

	private void OnEnable()
	{
		SetValues();
	}

	protected override void SetValues()
	{
		if (string.IsNullOrEmpty(ShaderProperty))
		{
			return;
		}
		if (_block == null)
		{
			_block = new MaterialPropertyBlock();
		}
		_block.SetFloat(ShaderProperty, ParameterValue);
		foreach (Renderer renderer in GetComponents<Renderer>())
		{
			renderer.SetPropertyBlock(_block);
		}
	}
}
