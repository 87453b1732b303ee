/// <summary>
/// The doober that springs from a harvested crop; DooberHelper keeps its prefab.
/// </summary>
public class HarvestDoober : SVDoober
{
}
