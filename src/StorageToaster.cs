using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

/// <summary>
/// A toaster that shows how full a storage is: its label (text _locKey with "count" and "limit")
/// and meter count from _startValue up to _targetValue over CountTime seconds.
/// </summary>
public class StorageToaster : MonoBehaviour
{
	public UILabel TotalLabel;

	public UISlider Meter;

	public float CountTime = 1f;

	protected string _locKey;

	protected int _startValue;

	protected int _targetValue;

	private float _elapsed;

	private bool _counting;

	public virtual void Setup(int start, int end)
	{
		_startValue = start;
		_targetValue = end;
	}

	protected virtual void Start()
	{
		_elapsed = 0f;
		_counting = true;
		Show(_startValue);
	}

	private void Update()
	{
		if (!_counting)
		{
			return;
		}
		_elapsed += Time.deltaTime;
		float t = CountTime > 0f ? Mathf.Clamp01(_elapsed / CountTime) : 1f;
		Show(Mathf.RoundToInt(Mathf.Lerp(_startValue, _targetValue, t)));
		if (t >= 1f)
		{
			_counting = false;
		}
	}

	/// <summary>The storage's item limit; subclasses give their storage's.</summary>
	protected virtual int GetLimit()
	{
		return 0;
	}

	private void Show(int count)
	{
		int limit = GetLimit();
		if (TotalLabel != null && !string.IsNullOrEmpty(_locKey))
		{
			TotalLabel.text = ZLoc.T2("Dialogs", _locKey, "count", count, "limit", limit);
		}
		if (Meter != null)
		{
			Meter.value = limit > 0 ? (float)count / limit : 0f;
		}
	}
}
