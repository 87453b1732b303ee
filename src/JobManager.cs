using System.Collections;
using System.Collections.Generic;

using System;
using System.Threading;

using UnityEngine;

/// <summary>
/// Work split in two halves: the first may run on the worker thread, the second always runs where
/// Unity calls are allowed.
/// </summary>
public abstract class Job
{
    public abstract void RunOnSeparateThread();
    public abstract void RunOnMainThread();
}

public class JobManager : MonoBehaviour
{
    public static JobManager Instance { get; private set; }

    // Queued tasks waiting run.
    private List<Job> queuedJobs = new List<Job>();
    private List<Job> returnedJobs = new List<Job>();

    // Jobs that can be altered by shared thread.
    private List<Job> sharedQueuedJobs = new List<Job>();
    private List<Job> sharedReturnedJobs = new List<Job>();

    // True unless we have been signaled to shutdown (OnDisable()).
    private volatile bool workerThreadShouldRun = true;

    // Jobs owned by the worker thread.
    private List<Job> activeJobs = new List<Job>();
    private List<Job> finishedJobs = new List<Job>();

    public bool EnableThreading = false;
    private Thread workerThread = null;
    private int cachedProcessorCount = 0;

    /// <summary>
    /// Queue this job to performed on a different thread.
    /// </summary>
    /// <param name="job">Job to perform later.</param>
    public void QueueJob(Job job)
    {
        // Without threading both halves run at once, synchronously, inside this call.
        if (ThreadJobs)
        {
            queuedJobs.Add(job);
        }
        else
        {
            job.RunOnSeparateThread();
            job.RunOnMainThread();
        }
    }

    private bool ThreadJobs
    {
        get
        {
            bool retVal = false;
            // Threading needs more than one core and the public flag; with one core jobs never
            // queue.
            retVal = (cachedProcessorCount > 1);
            return retVal && EnableThreading;
        }
    }

    /// <summary>
    /// Main thread only.
    /// </summary>
    void Update()
    {
        // Swap first so results handed back by the worker since the last frame run on this same
        // frame.
        if (ThreadJobs)
        {
            // Grab requested jobs.
            InterlockedExchange(true);

            // Run response jobs.
            for (int i = 0; i < returnedJobs.Count; ++i)
            {
                returnedJobs[i].RunOnMainThread();
            }
            returnedJobs.Clear();
        }
    }

    void ThreadWorker()
    {
        try
        {
            // Each loop swaps lists, so finished jobs are handed back only on the pass after they
            // ran, up to about 33ms later.
            while (workerThreadShouldRun)
            {
                InterlockedExchange(false);

                // If there is no active jobs, sleep 33ms.
                if (activeJobs.Count == 0)
                {
                    Thread.Sleep(33);
                }
                else
                {
                    // Run active jobs.
                    for (int i = 0; i < activeJobs.Count; ++i)
                    {
                        try
                        {
                            activeJobs[i].RunOnSeparateThread();
                            finishedJobs.Add(activeJobs[i]);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                    activeJobs.Clear();
                }
            }
        }
        catch (Exception)
        {
            // Just shutdown thread here if it throws for any reason
            return;
        }
    }

    /// <summary>
    /// Not thread safe. Call at appropriate time (between threads).
    /// </summary>
    /// <param name="isMainThread">If set to <c>true</c> then we're in Unity's main thread.</param>
    public void InterlockedExchange(bool isMainThread)
    {
        // Intentionally doing thread lock within function rather than
        // wrapping everything in a single lock in Awake().
        lock (sharedQueuedJobs)
        {
            // Each side touches only its own private lists plus the shared pair, and only while
            // holding the lock.
            if (isMainThread)
            {
                sharedQueuedJobs.AddRange(queuedJobs);
                returnedJobs.AddRange(sharedReturnedJobs);
                queuedJobs.Clear();
                sharedReturnedJobs.Clear();
            }
            else
            {
                activeJobs.AddRange(sharedQueuedJobs);
                sharedReturnedJobs.AddRange(finishedJobs);
                sharedQueuedJobs.Clear();
                finishedJobs.Clear();
            }
        }
    }

    void Awake()
    {
        // Cache processor count. Thread safe call.
        cachedProcessorCount = SystemInfo.processorCount;

        // Only the first instance becomes the singleton
        if (Instance == null)
        {
            // Static reference to singleton.
            Instance = this;

            // If we're running with multiple processors, thread it.
            if (ThreadJobs)
            {
                // Create worker thread and pass callback pointer.
                workerThread = new Thread(new ThreadStart(ThreadWorker));
            }

            SVStartupManager.AddInitializer(StartupInitializer, GetDependencies());
        }
    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    void OnDisable()
    {
        // The worker stops at its next loop check; jobs still pending are dropped.
        workerThreadShouldRun = false;
    }

    public Type[] GetDependencies()
    {
        return new Type[0];
    }

    public IEnumerator StartupInitializer()
    {
        if (ThreadJobs)
        {
            workerThread.Start();
        }

        yield break;
    }
}
