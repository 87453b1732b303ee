using UnityEngine;

/// <summary>
/// Ties a world object to its proto record: ProtoInstanceName is the record's id and Data the
/// record itself.
/// </summary>
public class SVDataScript : MonoBehaviour
{
	public string ProtoInstanceName;

	private ProtoData data;

	/// <summary>The record named by ProtoInstanceName (looked up again when the name changes).</summary>
	public ProtoData Data
	{
		get
		{
			if (data == null || data.id != ProtoInstanceName)
			{
				data = SVProtoDatabase.GetDataByID(ProtoInstanceName);
			}
			return data;
		}
	}
}
