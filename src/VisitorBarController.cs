using UnityEngine;

/// <summary>
/// New UI Controller for the Visitor cruiseship health/frustration bar.
/// </summary>
public class VisitorBarController : MonoBehaviour
{
    private Transform _target;


    public void Start()
    {
        _target = gameObject.transform.parent;
        Camera uiCamera = UICamera.mainCamera;
        if (uiCamera != null && _target != null)
        {
            // Enable the health bar
            UISprite sprite = GetComponent<UISprite>();
            if (sprite != null)
            {
                sprite.enabled = true;
            }

            // If the parent object is in some wierd layer it will draw on top of the HUD, making it invisible.
            // So we force parent the label to the HUD's camera
            if (_target.gameObject.layer == uiCamera.gameObject.layer)
            {
                return;
            }

            // Reparented under the UI camera, so SVUIFollowTarget has to track the original parent
            // from here on.
            this.gameObject.transform.parent = uiCamera.transform;
        }
        SVUIFollowTarget followTarget = GetComponent<SVUIFollowTarget>();

        if (followTarget != null)
        {
            followTarget.Target = _target;
            followTarget.enabled = true;
        }
    }
}
