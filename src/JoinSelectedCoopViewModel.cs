/*
 * A view model for a join-coop prompt. Setup stores yes and no callbacks, then passes the alliance
 * to Initialize. The bound properties read from that alliance, with fallbacks when none was given.
 * onYes and onNo invoke whichever callback is stored.
 */
using UnityEngine;

public class JoinSelectedCoopViewModel : ViewModelBase
{
	private System.Action yesCallback;

	private System.Action noCallback;

	private AllianceInfo allianceInfo;

	public string coopImage
	{
		get
		{
			return (allianceInfo == null) ? string.Empty : allianceInfo.BannerIcon;
		}
	}

	public string coopName
	{
		get
		{
			// Without alliance data the name is a fixed placeholder, while the other text
			// properties give empty strings and the counts give zero.
			return (allianceInfo == null) ? "A friendly Coop" : allianceInfo.Name;
		}
	}

	public long helpingHands
	{
		get
		{
			return (allianceInfo == null) ? 0 : allianceInfo.KnightsDonated;
		}
	}

	public long coopSize
	{
		get
		{
			return (allianceInfo == null) ? 0 : allianceInfo.MemberCount;
		}
	}

	public int maxCoopSize
	{
		get
		{
			return AllianceManager.MaximumMembersPerAlliance;
		}
	}

	public string getCoopLanguage
	{
		get
		{
			return (allianceInfo == null) ? string.Empty : allianceInfo.Language;
		}
	}

	public string getCoopDescription
	{
		get
		{
			return (allianceInfo == null) ? string.Empty : allianceInfo.Description;
		}
	}

	private void onDestroy()
	{
		yesCallback = null;
		noCallback = null;
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		// Only a single AllianceInfo model is accepted; any other argument list leaves
		// allianceInfo as it was.
		if (models.Length == 1 && models[0] is AllianceInfo)
		{
			allianceInfo = (models[0] as AllianceInfo);
		}
	}

	public void Setup(AllianceInfo selectedAlliance, System.Action yesCb, System.Action noCb)
	{
		yesCallback = yesCb;
		noCallback = noCb;
		Initialize(null, selectedAlliance);
	}

	public void onYes()
	{
		if (yesCallback != null)
		{
			yesCallback();
		}
	}

	public void onNo()
	{
		if (noCallback != null)
		{
			noCallback();
		}
	}
}
