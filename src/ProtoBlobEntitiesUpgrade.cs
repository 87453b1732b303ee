using System;
using System.Collections.Generic;
using UnityEngine;

[global::ProtoBuf.ProtoContract]
public class ProtoBlobEntitiesUpgrade
{
	[global::ProtoBuf.ProtoMember(1, IsRequired = false)]
	public Dictionary<string, string> mappings;

	/// <summary>
	/// mappings must not be null. The Key object takes the Value object's name and position, then
	/// the Value object is destroyed.
	/// </summary>
	public void perform()
	{
		foreach (KeyValuePair<string, string> current in this.mappings)
		{
			GameObject gameObject = SVGameManager.Instance.FindExName(current.Key);
			GameObject gameObject2 = SVGameManager.Instance.FindExName(current.Value);
			if (gameObject == null)
			{
				SVDebugLog.SplunkLog("ProtoBlobEntitiesUpgrade.perform mapping.Key=" + current.Key + "=NOT_FOUND mapping.Value=" + current.Value, string.Empty, string.Empty, false);
			}
			if (gameObject2 == null)
			{
				SVDebugLog.SplunkLog("ProtoBlobEntitiesUpgrade.perform mapping.Key=" + current.Key + " mapping.Value=" + current.Value + "=NOT_FOUND", string.Empty, string.Empty, false);
			}
			// If either object is missing, the pair is logged and skipped.
			if (gameObject != null && gameObject2 != null)
			{
				gameObject.name = gameObject2.name;
				gameObject.transform.position = gameObject2.transform.position;
				// Destroy is deferred until the end of the frame, so a later lookup in the same
				// loop may still find this object.
				UnityEngine.Object.Destroy(gameObject2);
			}
		}
	}
}
