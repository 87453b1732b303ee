using UnityEngine;

/// <summary>
/// The manager of the workshop games of chance; its presence (Instance) tells whether they run.
/// </summary>
public class GameOfChanceManager : MonoBehaviour
{
	public static GameOfChanceManager Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
