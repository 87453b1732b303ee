using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The crafting queues of the farm's workshops. Each workshop makes its jobs one after another:
/// the first waiting job starts when none is working, and is done once its time has passed.
/// Done jobs wait to be collected. The queues are saved with the player's data.
/// </summary>
public class CraftingManager : MonoBehaviour, IUserBlobCallbacksSimple
{
	private const char UNIQUE_ID_SEPARATOR = '#';

	public static CraftingManager Instance;

	public static event Action<CraftingJob> CraftingJobAdded;
	public static event Action<CraftingJob> CraftingJobStarted;
	public static event Action<CraftingJob> CraftingJobReadyToCollect;
	public static event Action<CraftingJob> CraftingJobCollected;
	public static event Action<WorkshopCollect> WorkshopUpgraded;
	public static event Action<int, string, string, string, string, int, int> OnCraftingFastFinish;
	public static event Action<int, string, string, string, string, int, List<string>, List<int>> OnCraftRequirementsBuyout;

	private readonly List<CraftingJob> _jobs = new List<CraftingJob>();
	private int _nextUniqueId;

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private void Update()
	{
		long now = SVTime.CurrentUnix();
		List<string> workshops = new List<string>();
		foreach (CraftingJob job in _jobs)
		{
			if (!workshops.Contains(job.WorkshopName))
			{
				workshops.Add(job.WorkshopName);
			}
		}
		foreach (string workshop in workshops)
		{
			AdvanceQueue(workshop, now);
		}
	}

	/// <summary>
	/// Finishes the working job whose time is up and starts the next waiting one.
	/// </summary>
	private void AdvanceQueue(string workshopName, long now)
	{
		CraftingJob working = GetWorkingJob(workshopName);
		if (working != null && now >= working.FinishTime)
		{
			working.State = CraftingJobState.Done;
			Raise(CraftingJobReadyToCollect, working);
			SVGameManager.RequestSaveUserBlob();
			working = null;
		}
		if (working == null)
		{
			foreach (CraftingJob job in _jobs)
			{
				if (job.WorkshopName == workshopName && job.State == CraftingJobState.Idle)
				{
					job.State = CraftingJobState.Working;
					job.StartTime = now;
					Raise(CraftingJobStarted, job);
					break;
				}
			}
		}
	}

	private static void Raise(Action<CraftingJob> handler, CraftingJob job)
	{
		if (handler != null)
		{
			handler(job);
		}
	}

	public static void RaiseWorkshopUpgraded(WorkshopCollect workshop)
	{
		if (WorkshopUpgraded != null)
		{
			WorkshopUpgraded(workshop);
		}
	}

	/// <summary>
	/// A new id for an object that runs crafting: the base id and a running number.
	/// </summary>
	public string GetUniqueId(string baseId)
	{
		_nextUniqueId++;
		SVGameManager.RequestSaveUserBlob();
		return baseId + UNIQUE_ID_SEPARATOR + _nextUniqueId;
	}

	public static string GetBaseId(string uniqueId)
	{
		if (string.IsNullOrEmpty(uniqueId))
		{
			return uniqueId;
		}
		int separator = uniqueId.LastIndexOf(UNIQUE_ID_SEPARATOR);
		return separator < 0 ? uniqueId : uniqueId.Substring(0, separator);
	}

	/// <summary>
	/// Queues a job in the workshop, taking its ingredients from the inventory. Missing ingredients
	/// are bought with premium currency at their price, the whole buy costing no more than the cap
	/// (none when 0); when the player cannot pay that, nothing is taken and nothing is queued.
	/// </summary>
	public bool StartWork(string workshopName, Dictionary<string, int> recipe, int seconds, string itemName, int itemCount, int accelerationCost, int ingredientCostCap)
	{
		int buyoutCost = 0;
		Dictionary<string, int> bought = new Dictionary<string, int>();
		if (!InventoryHelper.DeductRequirements(recipe, InventoryHelper.Currency, ref buyoutCost, bought, "Crafting", ingredientCostCap, itemName))
		{
			return false;
		}
		if (bought.Count > 0 && OnCraftRequirementsBuyout != null)
		{
			OnCraftRequirementsBuyout(buyoutCost, GameProtoDatabase.GetHardCostCurrencyName(), "crafting", workshopName, itemName, itemCount, new List<string>(bought.Keys), new List<int>(bought.Values));
		}
		CraftingJob job = new CraftingJob(workshopName, itemName, itemCount, seconds, accelerationCost);
		_jobs.Add(job);
		Raise(CraftingJobAdded, job);
		AdvanceQueue(workshopName, SVTime.CurrentUnix());
		SVGameManager.RequestSaveUserBlob();
		return true;
	}

	public List<CraftingJob> GetJobsByName(string workshopName)
	{
		return _jobs.FindAll(job => job.WorkshopName == workshopName);
	}

	public List<CraftingJob> GetJobsByNameAndStates(string workshopName, CraftingJobState[] states)
	{
		return _jobs.FindAll(job => job.WorkshopName == workshopName && Array.IndexOf(states, job.State) >= 0);
	}

	public CraftingJob GetFirstJobByName(string workshopName)
	{
		return _jobs.Find(job => job.WorkshopName == workshopName);
	}

	private CraftingJob GetWorkingJob(string workshopName)
	{
		return _jobs.Find(job => job.WorkshopName == workshopName && job.State == CraftingJobState.Working);
	}

	public string GetWorkingJobReward(string workshopName)
	{
		CraftingJob job = GetWorkingJob(workshopName);
		return job != null ? job.RewardName : null;
	}

	public int GetWorkingJobDurationSeconds(string workshopName)
	{
		CraftingJob job = GetWorkingJob(workshopName);
		return job != null ? job.DurationSeconds : 0;
	}

	public long GetWorkingJobFinishSeconds(string workshopName)
	{
		CraftingJob job = GetWorkingJob(workshopName);
		return job != null ? job.FinishTime : 0;
	}

	public string GetFirstDoneJobReward(string workshopName)
	{
		CraftingJob job = _jobs.Find(j => j.WorkshopName == workshopName && j.State == CraftingJobState.Done);
		return job != null ? job.RewardName : null;
	}

	/// <summary>
	/// When the last job of the workshop's queue will be done.
	/// </summary>
	public long GetTimestampUntilAllDone(string workshopName)
	{
		long end = SVTime.CurrentUnix();
		foreach (CraftingJob job in GetJobsByName(workshopName))
		{
			if (job.State == CraftingJobState.Working)
			{
				end = Math.Max(end, job.FinishTime);
			}
		}
		foreach (CraftingJob job in GetJobsByNameAndStates(workshopName, new CraftingJobState[] { CraftingJobState.Idle }))
		{
			end += job.DurationSeconds;
		}
		return end;
	}

	public WorkshopCollectState GetState(string workshopName)
	{
		List<CraftingJob> jobs = GetJobsByName(workshopName);
		if (jobs.Count == 0)
		{
			return WorkshopCollectState.None;
		}
		foreach (CraftingJob job in jobs)
		{
			if (job.State != CraftingJobState.Done)
			{
				return WorkshopCollectState.Working;
			}
		}
		return WorkshopCollectState.AllDone;
	}

	/// <summary>
	/// Finishes the working job now, its cost already paid through the workshop's FastFinish; false
	/// when there is none.
	/// </summary>
	public bool PerformFastFinish(string workshopName, Vector3 screenPosition, int cost, string currency)
	{
		CraftingJob job = GetWorkingJob(workshopName);
		if (job == null)
		{
			return false;
		}
		long now = SVTime.CurrentUnix();
		int secondsRemaining = (int)Math.Max(0, job.FinishTime - now);
		job.StartTime = now - job.DurationSeconds;
		AdvanceQueue(workshopName, now);
		if (OnCraftingFastFinish != null)
		{
			OnCraftingFastFinish(cost, currency, "crafting", GetBaseId(workshopName), job.RewardName, job.RewardCount, secondsRemaining);
		}
		return true;
	}

	/// <summary>
	/// The job's reward was collected: the job leaves the queue.
	/// </summary>
	public void Finish(string workshopName, CraftingJob job)
	{
		if (job.WorkshopName == workshopName && _jobs.Remove(job))
		{
			Raise(CraftingJobCollected, job);
			SVGameManager.RequestSaveUserBlob();
		}
	}

	public void Cancel(CraftingJob job)
	{
		if (_jobs.Remove(job))
		{
			AdvanceQueue(job.WorkshopName, SVTime.CurrentUnix());
			SVGameManager.RequestSaveUserBlob();
		}
	}

	public bool CancelAll(string workshopName)
	{
		int removed = _jobs.RemoveAll(job => job.WorkshopName == workshopName);
		if (removed > 0)
		{
			SVGameManager.RequestSaveUserBlob();
		}
		return removed > 0;
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveList jobs = new BlobSaveList();
		foreach (CraftingJob job in _jobs)
		{
			jobs.Add(job.GetBlobDataToSave());
		}
		BlobSaveDictionary data = new BlobSaveDictionary();
		data.Add("jobs", jobs);
		data.Add("uid", _nextUniqueId);
		return data;
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		_jobs.Clear();
		if (membersAndValues == null)
		{
			return;
		}
		_nextUniqueId = membersAndValues.GetOrDefault("uid", 0);
		List<object> jobs = membersAndValues.GetOrDefault<List<object>>("jobs", null);
		if (jobs != null)
		{
			foreach (object saved in jobs)
			{
				Dictionary<string, object> jobData = saved as Dictionary<string, object>;
				if (jobData != null)
				{
					_jobs.Add(new CraftingJob(jobData));
				}
			}
		}
	}
}
