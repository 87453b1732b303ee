using System;
using UnityEngine;

/// <summary>
/// The items an adventure (farm scene) needs. OnAdventureItemBuyout reports a buyout of them: the
/// currency, its amount, the adventure and the resources bought.
/// </summary>
public class FarmSceneItemCell : MonoBehaviour
{
	public static event Action<string, int, string, string[], int[]> OnAdventureItemBuyout;
}

