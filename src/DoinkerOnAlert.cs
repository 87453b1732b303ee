/*
 * Shows a bouncing arrow on this object when an alert arrives whose id or category matches the
 * key. ShowAlert only sets flags. Update attaches the arrow while the UI isn't frozen and counts
 * visible time, and calls HideAlert once that time passes the duration. Freezing the UI hides the
 * alert. NextDurationSeconds overrides the duration for a single ShowAlert.
 */
using Wellezo.Core.Util;
using Wellezo.Zdk;
using UnityEngine;

[RequireComponent(typeof(BouncyArrow))]
public class DoinkerOnAlert : MonoBehaviour
{

	public enum AlertType
	{
		ID,
		Category
	}

	public string Key
	{
		get 
		{
			return _key;
		}
		set 
		{
			_key = value;
		}
	}

	[SerializeField] private string _key;
	public AlertType type = AlertType.ID;
	public float duration = 2f;
	public BouncyArrow.ArrowDirection arrowDirection;

	/// <summary>
	/// A value of -1 means no override; the next ShowAlert reads the value and resets it to -1.
	/// </summary>
	public static float NextDurationSeconds = -1f;
	private float _originalDuration;
	
	private float _elapsed = 0f;
	private bool _isArrowAttached = false;
	private bool _isArrowShowing = false;
	private bool _uiFrozen = false;

	public bool IsArrowShowing 
	{ 
		get
		{ 
			return _isArrowShowing;
		} 
	}


	void Start()
	{
		SVEngineNotifications.UIFrozen += UIFrozenCallback;
		SVEngineNotifications.AlertAdd += OnAlertAdd;
		_originalDuration = duration;
	}

	void OnDestroy ()
	{
		SVEngineNotifications.UIFrozen -= UIFrozenCallback;
		SVEngineNotifications.AlertAdd -= OnAlertAdd;
	}

	
	void UIFrozenCallback(bool frozen)
	{
		_uiFrozen = frozen;
		if (frozen)
		{
			HideAlert();
		}
	}
	
	void Update()
	{
		if (_isArrowShowing && _uiFrozen == false)
		{
			if (!_isArrowAttached)
			{	
				BouncyArrow.AttachArrow(gameObject, arrowDirection);
				BouncyArrow.PlayParticles(gameObject);
				_isArrowAttached = true;
			}

			// Time advances only while the arrow is showing and the UI is unfrozen.
			_elapsed += Time.deltaTime;
		}

		// With a duration of 2, the arrow hides after a little over 2 seconds of visible time.
		if (_elapsed > duration)
		{
			HideAlert();
		}

	}

	private void OnAlertAdd(string id, string category)
	{
		if (
		    (type == AlertType.ID && id == _key) ||
		    (type == AlertType.Category && category == _key) )
		{
			ProtoQuest protoQuest = SVProtoDatabase.GetDataByTypeAndId<ProtoQuest>(id);
			// The id is looked up as a quest even when the match was by category. The alert is
			// ignored if that quest is missing, hidden or not shown in the UI.
			if (protoQuest == null || protoQuest.visible == false || protoQuest.showInUI.EvaluateOrDefault(true) == false)
			{
				return;
			}
			
			ShowAlert();
		}
	}

	public void ShowAlert()
	{
		if (gameObject.activeSelf && gameObject.activeInHierarchy && FTUEManager.IsFTUEActive() == false)
		{
			// An override of 0 stops the arrow from showing but is still consumed below.
			if (NextDurationSeconds != 0f)
			{
				_isArrowShowing = true;
				_isArrowAttached = false;
			}
			
			duration = _originalDuration; 
			
			if (NextDurationSeconds != -1f)
			{
				duration = NextDurationSeconds;
				NextDurationSeconds = -1f;
			}
		}
	}

	public void HideAlert()
	{
		_elapsed = 0f;
		_isArrowShowing = false;
		// During FTUE, only the flag and the timer reset; the arrow is not detached.
		if (FTUEManager.IsFTUEActive() == false)
		{
			BouncyArrow.DetachArrow(gameObject);
		}
	}

}
