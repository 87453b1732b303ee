// Stands in for the maker's loot-system battle context (Battle), which loot calls can be given; this
// game passes none.
public class Battle
{
}
