/*
 * Tells bound UI whether a ruin's unlock level is still above the player's level. It takes one
 * ProtoRuin, or null, at Initialize, subscribes to level-ups, and re-notifies isLevelLocked on
 * each one until it is destroyed.
 */
using UnityEngine;

public class RuinViewModel : ViewModelBase
{
	private const int REQUIRED_ARGUMENT_COUNT = 1;
	
	private ProtoRuin _ruin;

	public RuinViewModel()
	{

	}
	
	#region ViewModelBase implementation
	
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		
		// A wrong argument count or a model that is not a ProtoRuin returns early, which leaves
		// _ruin null and skips the LevelUp subscription.
		if (models.Length != REQUIRED_ARGUMENT_COUNT ||
		    (!(models[0] is ProtoRuin) && models[0] != null))
		{
			return;
		}
		
		_ruin = models[0] as ProtoRuin;
		
		SVLevelManager.LevelUp += OnLevelUp;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		SVLevelManager.LevelUp -= OnLevelUp;
	}
	
	#endregion
	
	public bool isLevelLocked
	{
		// Reads _ruin directly; a null ruin (rejected models or an explicit null) is treated as
		// not locked.
		get { return _ruin != null && SVLevelManager.Instance.Level < _ruin.levelUnlock; }
	}

	public void OnLevelUp(SVLevelManager levelManager, ProtoLevel protoLevel)
	{
		NotifyPropertyChanged ("isLevelLocked");
	}
}
