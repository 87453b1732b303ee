/// <summary>
/// Picks between a primary and an alternate visual path for any IProtoVisual. The alternate is used
/// only when altVisualExpression evaluates true, with a default of false for both the world and the
/// UI visual.
/// </summary>
public static class IProtoVisualExtensions
{
    public static string GetVisual(this IProtoVisual visual)
    {
        if (visual.altVisualExpression.EvaluateOrDefault(false))
        {
            return visual.altVisual;
        }
        else
        {
            return visual.visual;
        }
    }

    public static string GetVisualUI(this IProtoVisual visual)
    {
        if (visual.altVisualExpression.EvaluateOrDefault(false))
        {
            return visual.altVisualUI;
        }
        else
        {
            return visual.visualUI;
        }
    }
}
