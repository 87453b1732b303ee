// A small replacement of the NGUI widget library's UISpriteData, written from its callers: where one
// sprite lies in its atlas texture (pixels) and its borders.
public class UISpriteData
{
	public string name = "";
	public int x;
	public int y;
	public int width;
	public int height;
	public int borderLeft;
	public int borderBottom;
}
