/*
 * Applies per-name edits to scene objects. Each entry names the objects to find, an operation and
 * its argument, and the operation is applied to every object found under that name. Only
 * "rotation" and "destroy" have an effect. An entry with another operation, or whose name matches
 * no object, is skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[global::ProtoBuf.ProtoContract]
public class ProtoBlobEntityTransformsUpgrade
{
	[global::ProtoBuf.ProtoContract]
	public class ProtoBlobEntityTransformsUpgradeEntry
	{
		[global::ProtoBuf.ProtoMember(1, IsRequired = true)]
		public string entityName;

		[global::ProtoBuf.ProtoMember(2, IsRequired = true)]
		public string propertyName;

		[global::ProtoBuf.ProtoMember(3, IsRequired = true)]
		public string propertyValue;
	}

	[global::ProtoBuf.ProtoMember(1, IsRequired = false)]
	public List<ProtoBlobEntityTransformsUpgrade.ProtoBlobEntityTransformsUpgradeEntry> transforms;

	public void perform()
	{
		if (this.transforms != null)
		{
			foreach (ProtoBlobEntityTransformsUpgrade.ProtoBlobEntityTransformsUpgradeEntry entry in this.transforms)
			{
				List<GameObject> entities = SVGameManager.Instance.FindExNames(entry.entityName);
				if (entities.Count<GameObject>() > 0)
				{
					string propertyName = entry.propertyName;
					if (propertyName != null)
					{
						if (!(propertyName == "rotation"))
						{
							if (propertyName == "destroy")
							{
								foreach (GameObject entity in entities)
								{
									UnityEngine.Object.Destroy(entity);
								}
							}
						}
						else
						{
							// propertyValue must be three comma-separated Euler angles in degrees;
							// for example, "0,90,0" sets each match's localRotation to 90 degrees
							// about y. Anything other than three parseable parts skips the entry.
							string[] angles = entry.propertyValue.Split(new char[]
							{
								','
							});
							float x;
							float y;
							float z;
							if (angles != null && angles.Length == 3 && float.TryParse(angles[0], out x) && float.TryParse(angles[1], out y) && float.TryParse(angles[2], out z))
							{
								foreach (GameObject entity in entities)
								{
									Quaternion quaternion = default(Quaternion);
									quaternion.eulerAngles = new Vector3(x, y, z);
									entity.transform.localRotation = quaternion;
								}
							}
						}
					}
				}
			}
		}
	}
}
