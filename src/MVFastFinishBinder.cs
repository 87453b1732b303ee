/*
 * Passes bound FastFinishParams to the FastFinish component and shows its prompt. The prompt uses
 * the prefab path from the optional property when that gives a non-empty string, and a fixed
 * default path otherwise. A null params value skips all of this.
 */
using UnityEngine;


public class MVFastFinishBinder : UIBinderBase
{
	public FastFinish _fastFinish = null;
	
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string _fastFinishParams;
	
	[BindableProperty(BindableProperty.PropertyType.Property)]
	public string _optionalPrefabPath;
	
	protected override void OnBind()
	{
		object paramsObj = Invoke(hostViewModel, _fastFinishParams);
		if (paramsObj != null)
		{
			FastFinishParams ffParams = paramsObj as FastFinishParams;
			_fastFinish.Setup(ffParams);
	
			if (string.IsNullOrEmpty(_optionalPrefabPath) == false)
			{
				paramsObj = Invoke(hostViewModel, _optionalPrefabPath);
				if (paramsObj != null && string.IsNullOrEmpty(paramsObj.ToString()) == false)
				{
					_fastFinish.ShowFastFinishPrompt(paramsObj.ToString());
					return;
				}
			}
			
			// get here and there was not a prefab path set
			_fastFinish.ShowFastFinishPrompt("UIPrefabFolder/PickWindowFastFinish");
		}
	}
}
