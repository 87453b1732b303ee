/*
 * Swaps scene objects by name. For each mapping, the object found under the key takes the name and
 * position of the object found under the value, and the value object is destroyed. A missing
 * object on either side is logged and leaves that mapping unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[global::ProtoBuf.ProtoContract]
public class ProtoBlobEntitiesUpgrade
{
	[global::ProtoBuf.ProtoMember(1, IsRequired = false)]
	public Dictionary<string, string> mappings;

	public void perform()
	{
		foreach (KeyValuePair<string, string> mapping in this.mappings)
		{
			GameObject keyObject = SVGameManager.Instance.FindExName(mapping.Key);
			GameObject valueObject = SVGameManager.Instance.FindExName(mapping.Value);
			if (keyObject == null)
			{
				SVDebugLog.SplunkLog("ProtoBlobEntitiesUpgrade.perform mapping.Key=" + mapping.Key + "=NOT_FOUND mapping.Value=" + mapping.Value, string.Empty, string.Empty, false);
			}
			if (valueObject == null)
			{
				SVDebugLog.SplunkLog("ProtoBlobEntitiesUpgrade.perform mapping.Key=" + mapping.Key + " mapping.Value=" + mapping.Value + "=NOT_FOUND", string.Empty, string.Empty, false);
			}
			// Example: the mapping "A" to "B" leaves object A renamed "B" at B's old position.
			if (keyObject != null && valueObject != null)
			{
				keyObject.name = valueObject.name;
				keyObject.transform.position = valueObject.transform.position;
				UnityEngine.Object.Destroy(valueObject);
			}
		}
	}
}
