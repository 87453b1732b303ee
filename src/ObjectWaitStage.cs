using System;
using UnityEngine;

/// <summary>
/// A stage in which an object works for a time before its goods are ready. Its events (the start
/// of a wait, a fast finish viewed, a fast finish paid) are those MillStage and GenericCropStage
/// have, and the stats listen to them the same way.
/// </summary>
public class ObjectWaitStage : MonoBehaviour
{
	public static event Action<ObjectWaitStage, string> ObjectWaitStarted;

	public static event Action<string, int> ObjectWaitViewFastFinish;

	public static event Action<string, int, string, int> OnObjectWaitFastFinish;
}
