/*
 * Holds Game Center login object references and a callback; Start does nothing.
 */
using System;
using UnityEngine;
using Legacy.Wellezo.Zdk.ZLocalization;

public class ButtonConnectToGameCenter : MonoBehaviour 
{
	public GameObject CantLoginGameObject;
	public GameObject LoginButton;
	public SVButtonCallDelegate LoginDelegate;
	public Action<bool> callback;

	// Use this for initialization
	public void Start () 
	{
	}
}
