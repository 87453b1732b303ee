/*
 * Spawns floating text labels, optionally with a sprite, that pop in, rise by a fixed height and
 * fade out before being destroyed. SpawnText places each label, nudges it clear of labels already
 * on screen by comparing bounds, and then hands it to DoTween. Live labels are kept in a set that
 * each tween's end callback empties, so collision checks only see text still showing. A single
 * instance is published through a static field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Wellezo.Core.Util;

public sealed class SVFlyOffTextManager : MonoBehaviour
{
	public static SVFlyOffTextManager Instance;

	public GameObject FlyOffTextPrefab;

	private float _height = 64f;

	private float _fadeInPoint = 0.333f;

	private float _fadeOutPoint = 0.75f;

	private Vector3 _localScale = Vector3.one;

	private HashSet<UILabel> _labels = new HashSet<UILabel>();

	public SVFlyOffTextManager()
	{
		// Set from the constructor for this exact type only, so the instance is published before
		// Awake runs.
		if (base.GetType() == typeof(SVFlyOffTextManager))
		{
			SVFlyOffTextManager.Instance = this;
		}
	}

	private void OnDestroy()
	{
		SVFlyOffTextManager.Instance = null;
	}

	/// <summary>
	/// Bounds are measured with the label temporarily at the scale captured by CalculatePosition,
	/// then the scale is restored. With extra set, the box is stretched by the rise height
	/// converted to local units, so a label's whole flight path counts as occupied.
	/// </summary>
	private void GetWorldBounds(UILabel label, bool extra, out Vector3 ul, out Vector3 br)
	{
		Vector3 localPosition = label.gameObject.transform.localPosition;
		Vector3 localScale = label.gameObject.transform.localScale;
		Vector3 halfSize = new Vector3(label.width * 0.5f, label.height * 0.5f, 1f);
		label.gameObject.transform.localScale = this._localScale;
		br = label.gameObject.transform.TransformPoint(localPosition + halfSize + new Vector3(0f, (!extra) ? 0f : (this._height / this._localScale.y), 0f));
		ul = label.gameObject.transform.TransformPoint(localPosition - halfSize);
		label.gameObject.transform.localScale = localScale;
	}

	private bool Collides(UILabel l, out Vector3 newPos)
	{
		Vector3 ul;
		Vector3 br;
		this.GetWorldBounds(l, false, out ul, out br);
		foreach (UILabel other in this._labels)
		{
			if (!(other == null))
			{
				Vector3 otherUl;
				Vector3 otherBr;
				this.GetWorldBounds(other, true, out otherUl, out otherBr);
				// On overlap, the returned point is centred on the other label's x at its edge and
				// lowered by half this label's scaled height, in the parent's local space.
				if (br.x > otherUl.x && ul.x < otherBr.x && br.y > otherUl.y && ul.y < otherBr.y)
				{
					Vector3 position = l.gameObject.transform.parent.InverseTransformPoint(new Vector3((otherBr.x + otherUl.x) * 0.5f, otherUl.y, otherBr.z));
					position.y -= l.height * this._localScale.y * 0.5f;
					newPos = position;
					return true;
				}
			}
		}
		newPos = Vector3.zero;
		return false;
	}

	private void CalculatePosition(UILabel l)
	{
		this._localScale = l.gameObject.transform.localScale;
		int attempts = 0;
		Vector3 offset;
		while (this.Collides(l, out offset))
		{
			// The vector from Collides is added to the parent's position; after 21 moves the loop
			// gives up and leaves any remaining overlap.
			l.gameObject.transform.parent.localPosition += offset;
			attempts++;
			if (attempts > 20)
			{
				break;
			}
		}
	}

	public UILabel SpawnText(string text, Vector3 position, float time = 2.5f, float delay = 0f, Transform parent = null, Color? textColor = null, string spriteName = null, Vector3? spriteOffset = null, float scaleFactor = 1f, bool ignoreTextCollision = false)
	{
		// Unity's overloaded equality makes this true for a destroyed manager.
		if (this == null || this.FlyOffTextPrefab == null)
		{
			return null;
		}
		GameObject flyOffText = UnityEngine.Object.Instantiate<GameObject>(this.FlyOffTextPrefab, Vector3.zero, Quaternion.identity);
		if (flyOffText == null)
		{
			return null;
		}
		Camera textCamera = UICamera.FindCameraForLayer(flyOffText.layer).cachedCamera;
		if (textCamera == null)
		{
			return null;
		}
		flyOffText.transform.parent = parent ?? SVUIManager.Instance.DooberPanel.transform;
		NGUITools.MarkParentAsChanged(flyOffText.gameObject);
		// The z sits one unit beyond the main UI camera's near plane, in front of that camera.
		flyOffText.transform.position = new Vector3(position.x, position.y, UICamera.mainCamera.transform.position.z + (UICamera.mainCamera.nearClipPlane + 1f));
		flyOffText.transform.localScale = Vector3.one;
		UILabel label = flyOffText.GetComponentInChildren<UILabel>();
		if (label != null)
		{
			Vector3 targetScale = Vector3.one * scaleFactor;
			// Placement uses the prefab's own scale, before the label is squashed and hidden for
			// the pop-in.
			if (!ignoreTextCollision)
			{
				this.CalculatePosition(label);
			}
			label.gameObject.transform.localScale = new Vector3(0.1f, 0.75f, 1f);
			label.depth = 103;
			label.alpha = 0f;
			label.text = text;
			if (textColor.HasValue)
			{
				label.color = textColor.Value;
			}
			this._labels.Add(label);
			Vector3 destination = new Vector3(0f, this._height, label.gameObject.transform.localPosition.z);
			// The end callback destroys the whole instance and drops the label from collision
			// tracking.
			this.DoTween(delay, label.gameObject, targetScale, destination, time, delegate(object data)
			{
				UnityEngine.Object.Destroy(flyOffText);
				if (this._labels.Contains(label))
				{
					this._labels.Remove(label);
				}
			});
			if (!string.IsNullOrEmpty(spriteName))
			{
				this.SpawnSprite(spriteOffset, spriteName, parent, flyOffText, label, delay, targetScale, time);
			}
		}
		return label;
	}

	/// <summary>
	/// With time 1.5, scale and fade-in take about 0.5 s. The rise then takes 1.0 s, while a nested
	/// sequence waits about 0.63 s and fades out over 0.375 s, so onTweenEnd fires when the fade
	/// ends at 1.5 s.
	/// </summary>
	public void DoTween(float delay, GameObject tweenObject, Vector3 targetScale, Vector3 destination, float time, ZTween.OnTweenEnd onTweenEnd)
	{
		ZTween.Sequence sequence = ZTween.CreateSequence(true);
		sequence.WaitFor(delay, null, null);
		ZTween.Group group = sequence.AddGroup();
		group.ScaleTo(tweenObject, targetScale, time * this._fadeInPoint, ZTween.Ease.EaseOutBack, 0f, null, null);
		group.FadeTo(tweenObject, 1f, time * this._fadeInPoint, ZTween.Ease.EaseInQuad, 0f, null, null);
		group = sequence.AddGroup();
		group.LocalMoveTo(tweenObject, destination, time * (1f - this._fadeInPoint), ZTween.Ease.Linear, 0f, null, null);
		ZTween.Sequence fadeSequence = group.AddSequence();
		ZTween.Group waitGroup = fadeSequence.AddGroup();
		waitGroup.WaitFor(time * (this._fadeOutPoint - this._fadeInPoint), null, null);
		ZTween.Group fadeOutGroup = fadeSequence.AddGroup();
		fadeOutGroup.FadeTo(tweenObject, 0f, time * (1f - this._fadeOutPoint), ZTween.Ease.EaseInQuad, 0f, onTweenEnd, null);
	}

	public void SpawnSprite(Vector3? spriteOffset, string spriteName, Transform parent, GameObject flyOffText, UILabel label, float delay, Vector3 targetScale, float time)
	{
		// With no current UI camera no sprite is made, but the text still runs.
		Camera currentCamera = UICamera.currentCamera;
		if (currentCamera == null)
		{
			return;
		}
		GameObject flyOffSpriteFollow = new GameObject();
		GameObject spriteObject = new GameObject();
		flyOffSpriteFollow.layer = LayerMask.NameToLayer("UI");
		spriteObject.transform.parent = flyOffSpriteFollow.transform;
		spriteObject.transform.position = ((!spriteOffset.HasValue) ? Vector3.zero : spriteOffset.Value);
		flyOffSpriteFollow.transform.parent = parent ?? currentCamera.transform;
		flyOffSpriteFollow.transform.localScale = Vector3.one;
		// The holder starts at the text's local position and the sprite rises to the same height;
		// the end callback destroys the holder and the sprite with it.
		flyOffSpriteFollow.transform.localPosition = flyOffText.transform.localPosition;
		UISprite sprite = spriteObject.AddComponent<UISprite>();
		if (sprite != null)
		{
			sprite.SetSprite(spriteName, false, true, false, null);
			Vector3 destination = new Vector3(sprite.gameObject.transform.localPosition.x, this._height, label.gameObject.transform.localPosition.z);
			this.DoTween(delay, sprite.gameObject, targetScale, destination, time, delegate(object data)
			{
				UnityEngine.Object.Destroy(flyOffSpriteFollow);
			});
		}
	}
}
