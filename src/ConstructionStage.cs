/*
 * Base for one stage of a multi-stage building: ActivateStage stores a completion callback and
 * makes Update run ActiveUpdate each frame until the subclass calls CompleteStage, which fires
 * that callback; both steps request a user save, and completion is persisted under a per-stage
 * key.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ConstructionStage : MonoBehaviour
{
  bool _isActive;
  bool _isComplete;
  System.Action _completionCallback;
  protected bool _skipSubsequentStages;
  protected abstract string saveName { get; }

  protected abstract void ActiveUpdate();
  protected abstract void OnActivated();
  public abstract void Setup(IProtoMultiStageBuilding protoData);
  public abstract void OnInteract();

  public bool IsActive
  {
    get { return _isActive; }
  }

  public bool IsComplete
  {
    get { return _isComplete; }
  }

  public bool SkipSubsequentStages
  {
    get { return _skipSubsequentStages; }
  }

  /// <summary>
  /// True when no proto data is found; otherwise the level must reach levelUnlock and the object
  /// must not be polluted, e.g. level 5 with levelUnlock 7 gives false.
  /// </summary>
  protected bool Unlocked
  {
    get
    {
      SVDataScript dataScript = this.GetComponent<SVDataScript>();
      IProtoMultiStageBuilding protoBuilding = SVProtoDatabase.GetDataByTypeAndId<IProtoMultiStageBuilding>(dataScript.ProtoInstanceName);
      if (protoBuilding != null)
      {
        int levelNumber = SVLevelManager.Instance.Level;
        bool isPolluted = PollutableEntityManager.Instance.IsPolluted(this.gameObject);
        bool isUnlocked = levelNumber >= protoBuilding.levelUnlock;
        if (isUnlocked && !isPolluted)
        {
          return true;
        }
        return false;
      }
      return true;
    }
  }

  void Update()
  {
    if (IsActive)
      ActiveUpdate();
  }

  public void ActivateStage(System.Action completionCallback)
  {
    _isActive = true;
    _completionCallback = completionCallback;
    OnActivated();
    SVGameManager.RequestSaveUserBlob();
  }

  protected void CompleteStage()
  {
    _isComplete = true;
    _isActive = false;
    if (_completionCallback != null)
      _completionCallback();

    SVGameManager.RequestSaveUserBlob();
  }

  /// <summary>
  /// Returns the nested dictionary under saveName, inserting an empty one when absent, so Save
  /// writes into the caller's data and Load also adds the entry.
  /// </summary>
  protected Dictionary<string, object> GetData(Dictionary<string, object> data)
  {
    System.Collections.Generic.Dictionary<string, object> stageData = System.Collections.Generic.WellezoUtil.GetDictionary(data, saveName);
    if (stageData == null)
    {
      data[saveName] = stageData = new System.Collections.Generic.Dictionary<string, object>();
    }
    return stageData;
  }

  public virtual void Save(Dictionary<string, object> data)
  {
    data = GetData(data);
    data["complete"] = IsComplete;
  }

  public virtual void Load(Dictionary<string, object> data)
  {
    data = GetData(data);
    // A missing complete key keeps the current value as the fallback.
    _isComplete = System.Collections.Generic.WellezoUtil.GetOrDefault(data, "complete", _isComplete);
  }
}
