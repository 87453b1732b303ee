/// <summary>
/// View model of one mill recipe cell. A recipe is offered as the feed its first cost names (Count
/// is how many of it the player holds), so the cell's CritterHabitatFeedTool drops one on the mill;
/// it is initialized with that item id and the recipe.
/// </summary>
public class MillRecipeCell : CritterHabitatFeedCell
{
	private ProtoMillRecipe _recipe;

	/// <summary>What the recipe makes.</summary>
	public string LootItem
	{
		get { return _recipe == null ? string.Empty : _recipe.lootItem; }
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		if (models != null && models.Length > 1)
		{
			_recipe = models[1] as ProtoMillRecipe;
		}
	}
}
