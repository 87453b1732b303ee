/// <summary>
/// The parent of tab view models; told which tab was selected.
/// </summary>
public interface ITabController
{
	void OnTabSelected(ProtoEventV2GemTab selectedTab);
}
