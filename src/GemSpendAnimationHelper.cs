/*
 * Runs the two-step gem spend confirmation visuals as a serializable helper that its owning button
 * component holds as a field. SpawnFlyOffText shows localized text at an anchor or a given world
 * position, nudged in screen space. AnimateTarget plays a confirm clip on a target object.
 * ResetAnim stops that clip and puts the target back to its pose from before the first animation.
 */
using System;
using UnityEngine;
using Legacy.Wellezo.Zdk.ZLocalization;

/// <summary>
/// Encapsulates the fly-off-text flow and confirmation animation for gem spend purchases.
/// </summary>
[Serializable]
public class GemSpendAnimationHelper
{
  [SerializeField]
  protected Transform textSpawnAnchor;
  [SerializeField]
  protected Vector3 textSpawnOffset;
  [SerializeField]
  protected GameObject animationTarget;

  private Vector3 _animInitialRotation;
  private Vector3 _animInitialScale;
  private Animation _readyAnim;

  private const string ANIM_CLIP_NAME = "confirmed";
  private const string GEM_SPEND_DEFAULT_TEXT_PACKAGE = "Dialogs";
  private const string GEM_SPEND_DEFAULT_TEXT_KEY = "ButtonConfirmFlyOffText";
  private const float GEM_SPEND_FLYOFF_TEXT_DURATION = 3f;

  private static string s_gemSpendDefaultFlyUpText;

  private static string GemSpendFlyOffText
  {
    get
    {
      // The text is cached in a static field, so every instance shares it; the lookup is repeated
      // only while the cached result is still empty.
      if (string.IsNullOrEmpty(s_gemSpendDefaultFlyUpText))
      {
        s_gemSpendDefaultFlyUpText = ZLoc.T2(GEM_SPEND_DEFAULT_TEXT_PACKAGE, GEM_SPEND_DEFAULT_TEXT_KEY);
      }

      return s_gemSpendDefaultFlyUpText;
    }
  }

  public void SpawnFlyOffText(Vector3 defaultPosition)
  {
    Vector3 spawnPosition = defaultPosition;

    // if an anchor was specified use that instead
    if (null != textSpawnAnchor)
    {
      spawnPosition = textSpawnAnchor.position;
    }

    // convert to screen space
    Vector3 spawnScreenPosition = UICamera.mainCamera.WorldToScreenPoint(spawnPosition);
    // The offset is added after projecting to screen space, so it shifts the text in screen units
    // rather than world units.
    spawnScreenPosition += textSpawnOffset;

    SVFlyOffTextManager.Instance.SpawnText(GemSpendFlyOffText, UICamera.mainCamera.ScreenToWorldPoint(spawnScreenPosition), GEM_SPEND_FLYOFF_TEXT_DURATION);
  }

  public void AnimateTarget()
  {
    if (!animationTarget)
    {
      return;
    }

    // The first call records the target's pose before any clip has run, so ResetAnim can restore
    // it; later calls reuse the same Animation component instead of adding another.
    if (_readyAnim == null)
    {
      _animInitialRotation = animationTarget.transform.localEulerAngles;
      _animInitialScale = animationTarget.transform.localScale;
      _readyAnim = animationTarget.AddComponent<Animation>();
      _readyAnim.AddClip(MarketController.Instance.GemSpendConfirmAnimation, ANIM_CLIP_NAME);
    }

    // StopAll restarts the clip from the start when the confirm step is triggered again.
    _readyAnim.Play(ANIM_CLIP_NAME, PlayMode.StopAll);
  }

  public void ResetAnim()
  {
    // Before the first AnimateTarget call nothing has been recorded, so a reset does nothing.
    if (_readyAnim != null)
    {
      _readyAnim.Stop();
      animationTarget.transform.localRotation = Quaternion.Euler(_animInitialRotation);
      animationTarget.transform.localScale = _animInitialScale;
    }
  }
}
