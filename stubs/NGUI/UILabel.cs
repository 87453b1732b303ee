// A small replacement of the NGUI widget library's UILabel, written from its callers: a widget that
// holds its text (with the colour, alpha, depth and size of UIWidget). Nothing is drawn.
public class UILabel : UIWidget
{
	string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}
}
