/*
 * Holds the tween anchor and hero placement for a ruin-pick window that requires SVUIFollowTarget.
 */
using UnityEngine;
using Legacy.Wellezo.Zdk.ZLocalization;

[RequireComponent(typeof(SVUIFollowTarget))]
public class ExploringRuinPickWindow : MonoBehaviour
{
    public Transform TweenLocation;
    public GameObject HeroPlacement;
}
