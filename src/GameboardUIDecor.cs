using System;
using UnityEngine;


//-----------------------------------------------
// GameboardUIDecor is a unity script that can be attached to any
// object with a mesh (including a terrain) to add a UI decor if a
// setting is enabled
//-----------------------------------------------

public class GameboardUIDecor : MonoBehaviour
{
  public string GameSettingExpression = ""; // setting that determines if the dialog is applicable.
  public GameObject UIPrefab;

  protected SVUIFollowTarget _uiFollowTarget;
  protected GameObject _UIDecor;
  protected ProtoExpression _activeExpression;

  //-----------------------------------------------
  // Startup/destroy/cleanup functions
  //-----------------------------------------------

  private void Awake()
  {
    this.Setup();
  }

  /// <summary>
  /// Subscribes to visit mode changes and entity loads so the decor is re-evaluated whenever either
  /// happens. Cleanup must remove exactly these handlers.
  /// </summary>
  protected virtual void Setup()
  {
    SVGameManager.VisitModeChanged += HandleVisitModeChanged;
    SVEntityChunkManager.LoadAddedEntitiesComplete += this.HandleOnEntitiesLoaded;
  }
  
  protected virtual void Cleanup()
  {
    SVGameManager.VisitModeChanged -= HandleVisitModeChanged;
    SVEntityChunkManager.LoadAddedEntitiesComplete -= this.HandleOnEntitiesLoaded;
  }

  private void OnDestroy()
  {
    this.Cleanup ();
  }

  //-----------------------------------------------
  // Events functions
  //-----------------------------------------------

  protected void HandleOnEntitiesLoaded()
  {
    this.UpdateDecor();
  }

  protected virtual void HandleVisitModeChanged(bool visitMode)
  {
    this.UpdateDecor();
  }

  //-----------------------------------------------
  // Update decor functions
  //-----------------------------------------------

  protected virtual void UpdateDecorTarget()
  {
    if (_UIDecor != null)
    {
      // Reuses a follow component already on the prefab, and only adds one when none exists.
      if (_uiFollowTarget == null)
      {
        _uiFollowTarget = _UIDecor.GetComponent<SVUIFollowTarget>();
      }
      if (_uiFollowTarget == null)
      {
        _uiFollowTarget = _UIDecor.AddComponent<SVUIFollowTarget>();
      }

      _uiFollowTarget.Target = gameObject.transform;
    }
  }

  protected virtual void UpdateDecor()
  {
    if (String.IsNullOrEmpty(this.GameSettingExpression))
    {
      return; // expression is empty.
    }

    // In visit mode an existing decor is only hidden, not destroyed. Leaving visit mode
    // reactivates it below while the setting is still enabled.
    if (SVGameManager.VisitMode)
    {
      if (_UIDecor != null)
      {
        _UIDecor.SetActive(false);
      }
      return;
    }

    // The setting is looked up once and cached. If the setting or its expression is missing, the
    // lookup is retried on every update.
    if (_activeExpression == null)
    {
      ProtoSetting setting = SVProtoDatabase.GetSetting(this.GameSettingExpression);
      if ((setting != null) && (setting.expressionValue != null))
      {
        _activeExpression = setting.expressionValue;
      }
    }

    if ((_activeExpression != null) && (this.UIPrefab != null))
    {
      // A false or failed evaluation counts as off, so the decor is destroyed. The cached follow
      // target is cleared with it so it is not reused on the next instance.
      if (_activeExpression.EvaluateOrDefault(false))
      {
        if (_UIDecor == null)
        {
          _UIDecor = (GameObject)GameObject.Instantiate(this.UIPrefab);
          this.UpdateDecorTarget();
        }
        else
        {
          _UIDecor.SetActive(true);
        }
      }
      else if (_UIDecor != null)
      {
        GameObject.Destroy(_UIDecor);
        _UIDecor = null;
        _uiFollowTarget = null;
      }
    }
  }
}
