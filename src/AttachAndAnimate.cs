/*
 * Setting PrefabPath loads and attaches at once, while Setup attaches a given prefab and clears
 * the path; either way the previous child is destroyed first, OnAttach gets the new one, and
 * animationName plays if set.
 */
using System;
using UnityEngine;

/// <summary>
/// Loads a visual prefab by path, attaches it under itself (replacing the one before) and plays
/// an animation on it.
/// </summary>
public class AttachAndAnimate : MonoBehaviour
{
	public string animationName;

	public event Action<GameObject> OnAttach;

	private string _prefabPath;
	private GameObject _attached;

	public string PrefabPath
	{
		get { return _prefabPath; }
		set
		{
			_prefabPath = value;
			Attach();
		}
	}

	public void Setup(GameObject prefab, string animation)
	{
		animationName = animation;
		_prefabPath = null;
		Attach(prefab);
	}

	public void forcePlay(string animation)
	{
		if (_attached == null)
		{
			return;
		}
		// An AnimationPlayer on the attached object comes first, so the clip crossfades; otherwise
		// the first Animation found plays it directly.
		AnimationPlayer player = _attached.GetComponentInChildren<AnimationPlayer>();
		if (player != null)
		{
			player.CrossFade(animation);
		}
		else
		{
			Animation anim = _attached.GetComponentInChildren<Animation>();
			if (anim != null)
			{
				anim.Play(animation);
			}
		}
	}

	private void Attach()
	{
		// An empty path, or a load returning null, leaves no child attached.
		Attach(string.IsNullOrEmpty(_prefabPath) ? null : SVAssetManager.Load<GameObject>(_prefabPath));
	}

	private void Attach(GameObject prefab)
	{
		if (_attached != null)
		{
			Destroy(_attached);
			_attached = null;
		}
		if (prefab == null)
		{
			return;
		}
		_attached = NGUITools.AddChild(gameObject, prefab);
		if (OnAttach != null)
		{
			OnAttach(_attached);
		}
		if (!string.IsNullOrEmpty(animationName))
		{
			forcePlay(animationName);
		}
	}
}
