using System;
using System.Collections.Generic;

/// <summary>
/// One game of chance: its proto data. RewardGrantedForModel reports a reward granted for it.
/// </summary>
public class GameOfChanceModel
{
	public enum GameState
	{
		Idle,
		Playing,
		Finished
	}

	/// <summary>
	/// The items and amounts one pick wins.
	/// </summary>
	public class Reward
	{
		private readonly Dictionary<string, int> _items;

		public Reward(Dictionary<string, int> items)
		{
			_items = items;
		}

		public Dictionary<string, int> GetReward()
		{
			return _items;
		}
	}

	public static event Action<GameOfChanceModel, Reward> RewardGrantedForModel;

	private readonly ProtoGameOfChance _protoData;

	public GameOfChanceModel(ProtoGameOfChance protoData)
	{
		_protoData = protoData;
	}

	public ProtoGameOfChance GetProtoData()
	{
		return _protoData;
	}
}
