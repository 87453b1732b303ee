/*
 * While enabled, tweens the main camera's x rotation and field of view from their values at enable
 * time to the targets over _tweenSeconds, then back over the same time, then disables itself and
 * raises the static OnFinishBeautyMode event. It moves Camera.main, not the Camera this component
 * requires.
 */
using UnityEngine;

[RequireComponent(typeof (Camera))]
public class SVCameraBeautyMode : MonoBehaviour 
{
    public delegate void FinishBeautyModeHandler();

    public static event FinishBeautyModeHandler OnFinishBeautyMode;

    public static void RaiseFinishBeautyMode() {
        if (OnFinishBeautyMode != null) {
            OnFinishBeautyMode();
        }
    }

    private float _startRotateX;
    private float _startFieldOfView;
    public float _tweenSeconds = 2f;

    private float _elapsedTime;

    public float _targetRotateX = 14;
    public float _targetFieldOfView = 50;
    
    bool _tweeningIn = true;


    void OnEnable()
    {
        _tweeningIn = true;

        // Captured on each enable so the return leg ends at the pose from before the tween.
        _startRotateX = Camera.main.transform.eulerAngles.x;
        _startFieldOfView = Camera.main.fieldOfView;
        _elapsedTime = 0;
    }

    void Update()
    {
        _elapsedTime += Time.deltaTime;

        // Clamped to 0..1; for example, with a 2 second tween and 0.5 seconds elapsed it is 0.25.
        float lerpValue = Mathf.InverseLerp(0, _tweenSeconds, _elapsedTime);

        Vector3 cameraEuler = Camera.main.transform.eulerAngles;

        float rot, fov;

        if (_tweeningIn)
        {
            // LerpAngle takes the shorter way round, so 350 to 14 passes through 0.
            rot = Mathf.LerpAngle(_startRotateX, _targetRotateX, lerpValue);
            fov = Mathf.Lerp(_startFieldOfView, _targetFieldOfView, lerpValue);
        }
        else
        {
            rot = Mathf.LerpAngle(_targetRotateX, _startRotateX, lerpValue);
            fov = Mathf.Lerp(_targetFieldOfView, _startFieldOfView, lerpValue);
        }

        cameraEuler.x = rot;
        Camera.main.transform.eulerAngles = cameraEuler;

        Camera.main.fieldOfView = fov;


        if (_elapsedTime > _tweenSeconds)
        {
            if (_tweeningIn)
            {
                // Time past the end of the first leg is dropped when the return leg starts.
                _elapsedTime = 0;
                _tweeningIn = false;
            }
            else
            {
                this.enabled = false;
                RaiseFinishBeautyMode();
            }
            
        }
    }
}
