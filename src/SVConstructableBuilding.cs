/*
 * Builds an object in stages. Its ConstructionStage components are set up in the order
 * GetComponents returns them and run one at a time, and each calls back when done to start the
 * next. A constructing flag and the stages' own data go into the user blob, and restoring resumes
 * at the first unfinished stage.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A building that is built in stages: StartConstruction runs the object's ConstructionStage
/// components one after another (a stage may skip the rest) and marks the object with an
/// SVConstructionSite until the last is done. The stages' progress is kept in the user blob.
/// </summary>
public class SVConstructableBuilding : MonoBehaviour, IUserBlobCallbacks2
{
	private const string kConstructing = "constructing";

	private ConstructionStage[] stages = new ConstructionStage[0];
	private bool constructing;

	private void Awake()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	public void StartConstruction(IProtoMultiStageBuilding protoData)
	{
		SetUp(protoData);
		ActivateStage(0);
	}

	private void SetUp(IProtoMultiStageBuilding protoData)
	{
		constructing = true;
		stages = GetComponents<ConstructionStage>();
		foreach (ConstructionStage stage in stages)
		{
			stage.Setup(protoData);
		}
		if (GetComponent<SVConstructionSite>() == null)
		{
			gameObject.AddComponent<SVConstructionSite>();
		}
	}

	private void ActivateStage(int index)
	{
		// Completed stages are passed over. With stages A done, B not done, and C, index moves
		// from 0 to 1 and B runs.
		while (index < stages.Length && stages[index].IsComplete)
		{
			if (stages[index].SkipSubsequentStages)
			{
				// A completed stage that skips the rest ends the build as if every stage were
				// done.
				index = stages.Length;
				break;
			}
			index++;
		}
		if (index >= stages.Length)
		{
			// Clears the flag, removes the site marker and saves, so a reload does not resume the
			// build.
			constructing = false;
			SVConstructionSite site = GetComponent<SVConstructionSite>();
			if (site != null)
			{
				Destroy(site);
			}
			SVGameManager.RequestSaveUserBlob();
			return;
		}
		int next = index + 1;
		ConstructionStage current = stages[index];
		// SkipSubsequentStages is read when the stage calls back, so the stage can still end the
		// build at that point.
		current.ActivateStage(() => ActivateStage(current.SkipSubsequentStages ? stages.Length : next));
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data[kConstructing] = constructing;
		if (constructing)
		{
			foreach (ConstructionStage stage in stages)
			{
				// Stages write into the same dictionary as the flag, so their keys must not clash
				// with it or with each other.
				stage.Save(data);
			}
		}
		return new BlobSaveDictionary(data.GetEnumerator(), true);
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		object saved;
		// Anything but a saved true leaves the building untouched.
		if (!membersAndValues.TryGetValue(kConstructing, out saved) || !(saved is bool) || !(bool)saved)
		{
			return;
		}
		SVDataScript dataScript = GetComponent<SVDataScript>();
		IProtoMultiStageBuilding protoData = dataScript == null ? null : dataScript.Data as IProtoMultiStageBuilding;
		SetUp(protoData);
		foreach (ConstructionStage stage in stages)
		{
			stage.Load(membersAndValues);
		}
		// Stages that were finished before the save now report complete, so construction resumes
		// at the first unfinished one.
		ActivateStage(0);
	}
}
