/*
 * Runs the registered initializer coroutines at startup in dependency order and reports percent
 * progress. Start sorts the graph, then on each fixed update launches every node whose
 * dependencies have finished. Once all nodes are launched, it runs and clears the queued
 * completion callbacks and sets Finished. A failure flag is written to PlayerPrefs first and is
 * replaced by a success flag only after every initializer completes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
// Class that kicks off start-up sequence and counts progress
public class SVStartupManager : MonoBehaviour
{
    private const string kLogGroup = "SVStartupManager";

	private SVInitializerGraph initializerGraph = new SVInitializerGraph();
	private HashSet<object> finishedInitializers = new HashSet<object>();
	private bool started = false;
    private static SVStartupManager instance = null;
    private int progressTotal;
    private int _percentProgress;

    public static Boolean Finished {get; private set;}

    public const string kFailedToLoad = "ForceOnline";
    public static LoadingScreenProgressFunc LoadingScreenProgressFunc;
    public static bool _previousLoadFailed = false;

    void ReportProgress(string locKey, float progress, params object[] replacements)
    {
        if(LoadingScreenProgressFunc != null)
        {
            LoadingScreenProgressFunc.Invoke(locKey, progress, replacements);
        }
    }

    public int PercentProgress
    {
        get { return _percentProgress; }
        set
        {
            _percentProgress = value;
            // The loading screen gets a fraction from 0 to 1, plus the integer percent as the
            // "percent" replacement.
            ReportProgress("StartupProgress", _percentProgress / 100f, "percent", _percentProgress);
        }
    }    

	public static void AddInitializer(SVInitializerCoroutine initializer, params object[] dependencies)
	{
		// The first registration creates a host GameObject that carries the singleton.
		if (instance == null)
        {
		    GameObject go = new GameObject(kLogGroup);
			instance = go.AddComponent<SVStartupManager>();
        }
        if (instance == null)
        {
            throw new Exception("SVStartupManager failed to instantiate");
        }
        // Start has already sorted the graph, so a node added now would never run and is rejected.
        if (instance.started)
        {
            throw new Exception("SVStartupManager has already begun PerformStartupSequence.  Consider using an SVInitializerGraph instance if you need it.");
        }
        instance.initializerGraph.AddInitializer(initializer, dependencies);
	}
        
    static List<Action> finishedCallbacks = new List<Action>();

    public static void SaveStartupFailure()
    {
        PlayerPrefs.SetInt(kFailedToLoad, 1);
    }

    public static void SaveStartupSuccess()
    {
        PlayerPrefs.SetInt(kFailedToLoad, 0);
    }

    public static bool IsRecoveringFromFailedLoad()
    {
        return _previousLoadFailed;
    }

    /// <summary>
    /// Steps the initializer's enumerator by hand and yields each Current, so any yield instruction
    /// it returns is honoured by Unity. When the enumerator ends, the initializer counts as
    /// finished.
    /// </summary>
    IEnumerator RunInitializer(SVInitializerCoroutine initializer)
	{
		IEnumerator e = initializer();
		string initializerName = SVInitializerGraph.NodeName(initializer);
		DateTime hangLikelyPrintTime = SVDateTime.Now.AddSeconds(10);
		while(true)
		{
			bool moveNext;
			try 
			{
				moveNext = e.MoveNext();
			}
			catch(Exception ex)
			{
				throw ex;
			}
			if(!moveNext)
			{
				break;
			}
			if(SVDateTime.Now > hangLikelyPrintTime)
			{
				hangLikelyPrintTime = SVDateTime.Now.AddSeconds(10);
			}
			yield return e.Current;
		}
		SVTimers.SetMilestone("complete initializer " + initializerName, "Startup", String.Empty);
		finishedInitializers.Add(initializer);
        // This is integer division: 3 of 8 finished reports 37.
        PercentProgress = finishedInitializers.Count * 100 / progressTotal;
	}

	IEnumerator Start()
	{
		// If we don't make it all the way to the main menu, say this was a FAILURE when
		// we return to the loading screen . 
        // This MUST be here or it will be executed in Awake.
        _previousLoadFailed = PlayerPrefs.GetInt(kFailedToLoad) == 1;
        SVStartupManager.SaveStartupFailure();
		float startTime = Time.fixedTime;
        started = true;
        PercentProgress = 0;
        List<object> sorted = initializerGraph.TopologicalSort();
        progressTotal = sorted.Count;

        while(sorted.Count > 0)
		{
			try 
			{
				// Walks backwards, so removing the current node does not shift indices that have
				// not been visited yet.
				for(int i = sorted.Count - 1; i >= 0; --i)
				{
					object node = sorted[i];
					if(initializerGraph.CanRun(finishedInitializers, node))
					{
						if(node is SVInitializerCoroutine)
						{
							StartCoroutine(RunInitializer(node as SVInitializerCoroutine));
						}
						else
						{
							// Nodes that are not coroutines count as finished at once, which lets
							// their dependents start on the next pass.
							finishedInitializers.Add(node);
						}
						sorted.Remove(node);
					}
				}
			}
			catch(Exception ex)
			{
				throw ex;
			}
			yield return new WaitForFixedUpdate();
		}
		try 
		{
			for(int i = 0, imax = finishedCallbacks.Count; i < imax; i++) 
			{
				finishedCallbacks[i]();
			}
		}
		catch(Exception ex)
		{
			throw ex;
		}
		finishedCallbacks.Clear();
        // Finished is set once every node has been launched, even if coroutines are still running.
        // The loop below waits for them before success is saved.
        PercentProgress = 100;
        Finished = true;
        while (finishedInitializers.Count < progressTotal)
        {
            yield return null;
        }
        SVStartupManager.SaveStartupSuccess();
	}

    public static void CallWhenComplete(Action action)
    {
        // Actions queued before completion run inside Start; actions added later run at once.
        if(Finished)
        {
            action();
        }
        else
        {
            finishedCallbacks.Add(action);
        }
    }

    private void OnDestroy()
    {
        // Resets the statics so that a new instance starts from a clean state.
        finishedCallbacks.Clear();
        Finished = false;
        PercentProgress = 0;
        instance = null;
    }
}
