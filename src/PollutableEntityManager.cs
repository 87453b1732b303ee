using UnityEngine;

/// <summary>
/// Answers whether a world object is polluted: a polluted object sits on the "Polluted" layer.
/// </summary>
public class PollutableEntityManager
{
	private static PollutableEntityManager _instance;

	public static PollutableEntityManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new PollutableEntityManager();
			}
			return _instance;
		}
	}

	public bool IsPolluted(GameObject entity)
	{
		return entity.layer == LayerMask.NameToLayer("Polluted");
	}
}
