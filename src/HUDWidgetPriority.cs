/*
 * Reports each enable and disable through the static VisibilityChanged event, setting Visible
 * first; Awake sets the starting active state from enableOnAwake.
 */
using System;
using UnityEngine;

public class HUDWidgetPriority : MonoBehaviour
{
	public int Priority;
	public HUDWidgetPriorityHandler.HUDWidgetGroup Group;
	public bool Visible;
	public bool enableOnAwake;

	public static event Action<HUDWidgetPriority, bool> VisibilityChanged;

	void Start()
	{

	}

	void Awake()
	{
		gameObject.SetActive(enableOnAwake);
	}

	void Update()
	{

	}

	void OnEnable()
	{

		Visible = true;
		if (VisibilityChanged != null)
			VisibilityChanged(this, Visible);
	}

	void OnDisable()
	{
		Visible = false;
		if (VisibilityChanged != null)
			VisibilityChanged(this, Visible);
	}
}
