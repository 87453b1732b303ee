/*
 * Logs a close counter when the object is destroyed, unless OnClickAction ran first; in that case
 * only the action counter is logged. A counter with an empty name is skipped.
 */
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

public class LogCloseOrCTA : MonoBehaviour
{
	public string CloseCounter;
	public string CloseKingdom;
	public string ClosePhylum;
	public string CloseClass;
	public string CloseFamily;
	public string CloseGenus;

	public string ActionCounter;
	public string ActionKingdom;
	public string ActionPhylum;
	public string ActionClass;
	public string ActionFamily;
	public string ActionGenus;
	
	/// <summary>
	/// Set by OnClickAction, so that OnDestroy does not also log a close.
	/// </summary>
	bool cta = false;

	void OnDestroy()
	{
		if (!cta && !string.IsNullOrEmpty(CloseCounter))
		{
			StatManager.Instance.TrackCount(CloseCounter, CloseKingdom, ClosePhylum, CloseClass, CloseFamily, CloseGenus, 1);
		}
	}

	void OnClickAction ()
	{
		if (!string.IsNullOrEmpty(ActionCounter))
		{
			StatManager.Instance.TrackCount(ActionCounter, ActionKingdom, ActionPhylum, ActionClass, ActionFamily, ActionGenus, 1);
		}
		cta = true;
	}
}
