/*
 * Keeps the vault's upgrade level in the player's blob: Start registers with SVGameManager, which
 * reads the level under the "lvl" key through GetBlobDataToSave and hands saved data back through
 * RestoreFromBlobData.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The barn (vault) building's upgrade level, kept in the player's blob.
/// </summary>
public class VaultManager : MonoBehaviour, IUserBlobCallbacks2
{
	private const string kLevelKey = "lvl";

	public static VaultManager Instance { get; private set; }

	public int Level { get; internal set; } = 1;

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this, null);
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		return new BlobSaveDictionary()
		{
			{ kLevelKey, Level },
		};
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		// Saved data without the key restores level 1, the same as the default.
		Level = membersAndValues.GetOrDefault(kLevelKey, 1);
	}
}
