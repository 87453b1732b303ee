/// <summary>The edge of the screen a toaster is shown at.</summary>
public enum UIScreenAnchor
{
	Top,
	Center,
	Bottom
}
