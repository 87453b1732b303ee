/*
 * Bare card holding only its card data and owning main dialog.
 */
using UnityEngine;

public class SimpleMOTD : MonoBehaviour, IMotdData
{
	
	public ProtoMotd MotdData
	{
		get;
		set;
	}

	public MotdMainDialog MotdMainDialog { get; set; }
}
