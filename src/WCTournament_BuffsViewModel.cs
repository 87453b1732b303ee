/// <summary>
/// Exposes a weekly challenge tournament's reward reels to bindings. Initialize stores the context
/// only when it is the single model, and only then calls base.Initialize and notifies all
/// properties. GetRelativeFreeSpinIndex finds the given reel's index, then returns the offset to
/// the first reel holding the item as a free spin. For example, reel 1 with a match on reel 3 gives
/// 2, and no match gives 0.
/// </summary>
public class WCTournament_BuffsViewModel : ViewModelBase
{
	private WeeklyChallengeEventV2Manager.WeeklyChallengeTournamentContext			_tournament				= null;
	
	public WCTournament_BuffsViewModel():base()
	{
		//do nothing
	}
	
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		if(models.Length != 1 || !(models[0] is WeeklyChallengeEventV2Manager.WeeklyChallengeTournamentContext))
			return;
		
		_tournament						= models[0] as WeeklyChallengeEventV2Manager.WeeklyChallengeTournamentContext;
		
		base.Initialize(parent, models);
		
		NotifyAllPropertiesChanged();
	}
	
	public int GetRelativeFreeSpinIndex(string id, RewardReel reel)
	{
		int reels						= _tournament.Reels.Length;
		int reelIndex					= -1;
		for (int i = 0; i < reels; i++)
		if (_tournament.Reels[i] == reel)
		{
			reelIndex					= i;
			break;
		}
		
		if (reelIndex >= 0)
		{
			for (int i = 0; i < reels; i++)
			if (reelIndex >= 0 && _tournament.Reels[i].IsItemFreeSpin(id))
				return (i - reelIndex);
		}
		
		return 0;
	}
	
	public bool IsItemFreeSpin(string id)
	{
		for (int i = 0; i < _tournament.Reels.Length; i++)
		if (_tournament.Reels[i].IsItemFreeSpin(id))
			return true;
		
		return false;
	}
	
	public RewardReel[] GetReels
	{
		get
		{
			return _tournament.Reels;
		}
	}
}
