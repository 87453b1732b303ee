/*
 * Every frame, while both the follow target and its Target exist, moves this object to the
 * Target's position and resets its local scale to one.
 */
using UnityEngine;

public class AnchorToUIFollowTarget : MonoBehaviour
{
    public SVUIFollowTarget followTarget;
    void Update()
    {
        if (followTarget != null && followTarget.Target != null)
        {
            this.transform.position = followTarget.Target.position;
            this.transform.localScale = Vector3.one;
        }
    }
}
