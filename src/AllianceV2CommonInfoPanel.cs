using UnityEngine;

/// <summary>
/// Shared part of the panels that show one alliance: its card, banner, language and member list.
/// Subclasses build each member's tile.
/// </summary>
public abstract class AllianceV2CommonInfoPanel : AllianceV2BasePanel
{
	public AllianceV2AllianceCard AllianceInfoCard;
	public UISprite BannerIcon;
	public UILabel LanguageLabel;
	public AllianceV2PlayerListControl PlayerList;

	/// <summary>
	/// Shows the alliance's card and lists its members.
	/// </summary>
	public virtual void Populate(AllianceInfo alliance)
	{
		AllianceInfoCard.ShowJoinButton = false;
		AllianceInfoCard.AllianceInfo = alliance;
		AllianceInfoCard.gameObject.SetActive(true);
		PlayerList.ItemGrid.gameObject.SetActive(true);
		PlayerList.Populate(alliance.Members, CreateTileForMember);
	}

	protected abstract void CreateTileForMember(GameObject cell, AllianceMemberInfo player);
}
