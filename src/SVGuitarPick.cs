using UnityEngine;

/// <summary>
/// A "guitar pick": the marker over a board object that shows what it is working on and, once its
/// time is up (or always, with forceAlwaysReady), that it is ready. A tap on it raises
/// ClickHandler. It can be hidden (HidePick, ForceHidePick, or by SVGuitarPickManager) and kept
/// on screen.
/// </summary>
public class SVGuitarPick : MonoBehaviour
{
	public delegate void GuitarPickClickHandler();

	public event GuitarPickClickHandler ClickHandler;

	public UISprite Icon;

	public UISprite[] QueueIcons = new UISprite[0];

	public UISlider Progress;

	public long Duration;

	public long EndTime;

	public bool forceAlwaysReady;

	public string ReadyIconName;

	public AnimationClip IconAnimationClip;

	public AnimationClip ReadyAnimationClip;

	public bool HidePick;

	public bool ForceHidePick;

	private bool _hiddenByManager;

	private bool _stayOnScreen;

	private bool _ready;

	private bool _shown = true;

	public bool IsReady
	{
		get { return forceAlwaysReady || EndTime <= 0 || SVTime.CurrentUnix() >= EndTime; }
	}

	private void Start()
	{
		Play(IconAnimationClip);
	}

	private void OnClick()
	{
		if (ClickHandler != null)
		{
			ClickHandler();
		}
	}

	/// <summary>Shows the next items of the queue, one icon a slot; empty slots are hidden.</summary>
	public void SetQueueItemIcons(string[] iconNames)
	{
		for (int i = 0; i < QueueIcons.Length; i++)
		{
			if (QueueIcons[i] == null)
			{
				continue;
			}
			bool used = iconNames != null && i < iconNames.Length && !string.IsNullOrEmpty(iconNames[i]);
			QueueIcons[i].gameObject.SetActive(used);
			if (used)
			{
				UIHelper.SetIcon(iconNames[i], QueueIcons[i]);
			}
		}
	}

	/// <summary>Keeps the pick inside the screen even when its object is near an edge.</summary>
	public void SetStayOnScreen(bool stay)
	{
		_stayOnScreen = stay;
	}

	internal void SetHiddenByManager(bool hidden)
	{
		_hiddenByManager = hidden;
	}

	public void Remove()
	{
		if (SVGuitarPickManager.Instance != null)
		{
			SVGuitarPickManager.Instance.Remove(this);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	private void Update()
	{
		bool show = !(HidePick || ForceHidePick || _hiddenByManager);
		if (show != _shown)
		{
			_shown = show;
			UIHelper.SetWidgetsVisible(gameObject, show);
			Collider col = GetComponent<Collider>();
			if (col != null)
			{
				col.enabled = show && !SVGuitarPickManager.ClickingDisabled;
			}
		}
		if (Progress != null && Duration > 0)
		{
			long left = EndTime - SVTime.CurrentUnix();
			Progress.value = 1f - Mathf.Clamp01((float)left / Duration);
		}
		if (!_ready && IsReady)
		{
			_ready = true;
			if (Icon != null && !string.IsNullOrEmpty(ReadyIconName))
			{
				UIHelper.SetIcon(ReadyIconName, Icon);
			}
			Play(ReadyAnimationClip);
		}
	}

	private void LateUpdate()
	{
		if (_stayOnScreen && _shown)
		{
			SVTooltip.RepositionToInBounds(gameObject, SVTooltip.Get2DBounds(gameObject));
		}
	}

	private void Play(AnimationClip clip)
	{
		if (clip == null)
		{
			return;
		}
		Animation anim = GetComponentInChildren<Animation>();
		if (anim == null)
		{
			return;
		}
		if (anim.GetClip(clip.name) == null)
		{
			anim.AddClip(clip, clip.name);
		}
		anim.Play(clip.name);
	}
}
