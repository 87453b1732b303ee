/*
 * Tooltip that destroys itself on Close and keeps itself within screen bounds.
 */
using UnityEngine;

public class ContextMenuTooltip : MonoBehaviour
{
  private Vector3 _prevPosition;
  
  public void Close()
  {
    Destroy(gameObject);
  }

  void LateUpdate()
  {
    // Repositions only on frames where the transform moved.
    if (_prevPosition != this.transform.position)
    {
      SVTooltip.RepositionToInBounds(this.gameObject, SVTooltip.Get2DBounds(this.gameObject));
      _prevPosition = this.transform.position;
    }
  }
}
