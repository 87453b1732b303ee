/// <summary>
/// The mesh of the gloom edge effect at the border of the playable land; SVGameNotifications
/// reports it with its edge count.
/// </summary>
public class GloomEdgeEffectMeshController : UnityEngine.MonoBehaviour
{
}
