using UnityEngine;

/// <summary>A tooltip whose content is a view model, initialized with the given models.</summary>
public class ViewModelTooltip : SVTooltip
{
	public static SVTooltip AddTooltip(GameObject target, GameObject prefab, string text, params object[] models)
	{
		SVTooltip tooltip = SVTooltip.AddTooltip(target, prefab, text);
		if (tooltip != null)
		{
			ViewModelBase viewModel = tooltip.GetComponent<ViewModelBase>();
			if (viewModel != null)
			{
				viewModel.Initialize(null, models);
			}
		}
		return tooltip;
	}
}
