using UnityEngine;

public class ComponentToTransformLeftRightSorter
{
  public static int Compare(Component a, Component b)
    {
      // Nulls sort before any component, and two nulls compare equal.
      if (a == null)
      {
        if (b == null)
          return 0;
        return -1;
      }
      if (b == null)
        return 1;

      Transform aTransform = a.transform;
      Transform bTransform = b.transform;
      
      // Larger x values are to the right of smaller x values.
      return aTransform.position.x.CompareTo(bTransform.position.x);
    }
}
