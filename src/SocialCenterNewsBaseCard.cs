/*
 * Base for news cards: subclasses store a ProtoGameNews in GameNewsData. The text properties look
 * up localized strings in the GameNews package under the news id plus a _Title, _Body or _Button
 * suffix. They return an empty string when there is no data or no such entry. OnButtonClick does
 * nothing unless it is overridden.
 */
using Legacy.Wellezo.Zdk.ZLocalization;

public class SocialCenterNewsBaseCard : SocialCenterBaseCard
{
	private const string NEWS_LOC_PACKAGE = "GameNews";
	private ProtoGameNews gameNewsData;

	public SocialCenterNewsBaseCard()
	{
	}

	protected ProtoGameNews GameNewsData
	{
		get
		{
			return this.gameNewsData;
		}
		set
		{
			this.gameNewsData = value;
		}
	}

	public virtual void OnButtonClick()
	{
	}

	public string TitleText
	{
		get
		{
			if (this.gameNewsData != null)
			{
				// An id of "x" looks up "x_Title". Exists is checked first, so a missing entry
				// yields an empty string instead of calling T2.
				string propName = this.gameNewsData.id + "_Title";
				if (ZLoc.Exists("GameNews", propName))
				{
					return ZLoc.T2("GameNews", propName, new object[0]);
				}
			}
			return string.Empty;
		}
	}

	public string BodyText
	{
		get
		{
			if (this.gameNewsData != null)
			{
				string propName = this.gameNewsData.id + "_Body";
				if (ZLoc.Exists("GameNews", propName))
				{
					return ZLoc.T2("GameNews", propName, new object[0]);
				}
			}
			return string.Empty;
		}
	}

	public string ButtonText
	{
		get
		{
			if (this.gameNewsData != null)
			{
				string propName = this.gameNewsData.id + "_Button";
				if (ZLoc.Exists("GameNews", propName))
				{
					return ZLoc.T2("GameNews", propName, new object[0]);
				}
			}
			return string.Empty;
		}
	}

	public string IconLocation
	{
		get
		{
			if (this.gameNewsData != null)
			{
				string icon = this.gameNewsData.icon;
				if (icon != null)
				{
					return icon;
				}
			}
			return string.Empty;
		}
	}
}
