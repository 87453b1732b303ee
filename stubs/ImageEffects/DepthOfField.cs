// Stands in for Unity's standard-assets image effect DepthOfField (a camera post effect). The
// game only switches it on and off through the component's enabled flag; nothing is rendered here.
public class DepthOfField : UnityEngine.MonoBehaviour
{
}
