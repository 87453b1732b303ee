using UnityEngine;

public class DynamicMaterialLoader : MonoBehaviour
{
	/// <summary>
	/// Key = Index of the material
	/// Value = Path of the material to use
	/// </summary>
	public string[] materialsList;

	private Renderer _rendererComponent;

	void Awake()
	{
		// Note that we only override materials that we've specified
		_rendererComponent = GetComponent<Renderer>();

		if (_rendererComponent != null)
		{
			// sharedMaterials returns an array, so changes only take effect when it is assigned
			// back below.
			Material[] rendererMaterials = _rendererComponent.sharedMaterials;
			
			for (int i = 0; i < materialsList.Length; ++i)
			{
				string currentMaterialPath = materialsList[i];
				if (!string.IsNullOrEmpty(currentMaterialPath))
				{
					Material newMaterial = SVAssetManager.Load<Material>(currentMaterialPath);
					// Indexes past the renderer's material count and paths that fail to load leave
					// the existing material unchanged.
					if (newMaterial != null && i < rendererMaterials.Length)
					{
						rendererMaterials[i] = newMaterial;
					}
				}
			}

			_rendererComponent.sharedMaterials = rendererMaterials;
		}
	}
}
