/*
 * Takes a bound value as the badge's Key when it is a string and ignores any other type.
 */
using UnityEngine;

public class BindableAlertBadge: SVAlertBadge, IBindableComponent
{
	public void BindProperty(object propertyValue)
	{
		if (propertyValue is string)
		{
			Key = propertyValue as string;
		}
	}
}
