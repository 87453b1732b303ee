using System;
using UnityEngine;

/// <summary>
/// A stage in which an object works for a time before its goods are ready; it reports the start
/// of the wait and fast finishes the way MillStage and GenericCropStage do.
/// </summary>
public class ObjectWaitStage : MonoBehaviour
{
	public static event Action<ObjectWaitStage, string> ObjectWaitStarted;

	public static event Action<string, int> ObjectWaitViewFastFinish;

	public static event Action<string, int, string, int> OnObjectWaitFastFinish;
}
