/// <summary>
/// View model of the card shown when a new critter is rescued; it is initialized with the critter and its habitat.
/// </summary>
public class CritterNewCard : ViewModelBase
{
}
