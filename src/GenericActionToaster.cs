/*
 * Shows a toast that pushes its content away from the screen edge it spawns on and dismisses
 * itself after dismissTimeout seconds. It also dismisses when its button is clicked, after running
 * callback. Unless allowOnTopOfDialog is set, it dismisses as soon as a dialog finishes opening.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(SVToaster))]
public class GenericActionToaster : MonoBehaviour
{
  public string Description
  {
    get { return this._descriptionLabel.text; }
    set
    {
      if (null != this._descriptionLabel)
      {
        this._descriptionLabel.text = value;
      }
    }
  }
  public string ActionText
  {
    get { return this._actionLabel.text; }
    set
    {
      if (null != this._actionLabel)
      {
        this._actionLabel.text = value;
      }
    }
  }

  public float dismissTimeout = 3.0f;
  public Action callback;
  public bool allowOnTopOfDialog;

  [SerializeField]
  private UILabel _descriptionLabel;

  [SerializeField]
  private UILabel _actionLabel;

  private SVToaster _toaster;
  private const float EDGE_OFFSET = 125.0f;

  private void Awake()
  {
    _toaster = GetComponent<SVToaster>();
    // The static event is unsubscribed in OnDestroy, so a destroyed toaster is not left attached
    // to it.
    SVDialog.DialogFinishOpening += OnDialogFinishedOpening;
  }

  private void Start()
  {
    if (_toaster != null && _toaster.ContentOffset != null)
    {
      // Top moves the content down by 125 and Bottom moves it up by 125; any other anchor keeps
      // its existing offset.
      switch (_toaster.spawnLocation)
      {
        case UIScreenAnchor.Top:
          _toaster.ContentOffset.transform.localPosition = new Vector3(0f, -EDGE_OFFSET, 0f);
          
          break;
        case UIScreenAnchor.Bottom:
          _toaster.ContentOffset.transform.localPosition = new Vector3(0f, EDGE_OFFSET, 0f);
          break;
      }
    }

    // Seconds are converted to milliseconds, so the default of 3.0 schedules the dismissal 3000 ms
    // after Start.
    SchedulerManager.Instance.Scheduler().OneTimeCallbackRelative((long)(dismissTimeout * 1000f),
      OnDismissSecondsElapsed);
  }

  public void OnDismissSecondsElapsed()
  {
    _toaster.Dismiss();
  }

  private void OnDestroy()
  {
    SVDialog.DialogFinishOpening -= OnDialogFinishedOpening;
  }

  private void OnButtonClick()
  {
    // The callback runs before the dismissal, and a null callback just dismisses.
    if (callback != null)
    {
      callback();
    }
    _toaster.Dismiss();
  }

  private void OnDialogFinishedOpening()
  {
    if (_toaster != null && !allowOnTopOfDialog)
      _toaster.Dismiss();
  }
}
