/// <summary>
/// Wraps one proto pool item, copying its id and template and evaluating its weight, which the pool
/// uses for level filtering and weighted random picks.
/// </summary>
public class EventBoardEventPoolItem 
{
  //-----------------------------------------------------------------------------------------------------------------
  //
  protected                   ProtoEventBoardEventPoolItem        _data;

  protected                   string                              _poolItemId;
  protected                   string                              _template;
  protected                   int                                 _weight;
  //-----------------------------------------------------------------------------------------------------------------
  //
  public EventBoardEventPoolItem()
  {
  }

  public EventBoardEventPoolItem(ProtoEventBoardEventPoolItem inData)
  {
    this.SetData(inData);
  }

  //-----------------------------------------------------------------------------------------------------------------
  //
  public ProtoEventBoardEventPoolItem Data
  { 
    get         { return _data; } 
    protected set { _data = value; } 
  }

  public string PoolItemId
  { 
    get         { return _poolItemId; } 
    protected set { _poolItemId = value; } 
  }

  public string Template
  { 
    get         { return _template; } 
    protected set { _template = value; } 
  }

  public int Weight
  { 
    get         { return _weight; } 
    protected set { _weight = value; } 
  }

  public void SetData(ProtoEventBoardEventPoolItem inData)
  {
    // Data is stored even when null, and the early return then leaves id, template and weight at
    // their earlier values; a missing id or template is only logged and leaves that field
    // unchanged.
    this.Data = inData;

    if(this.Data == null) {
      SVDebugLog.SplunkLog("EventBoardEventPoolItem.SetData Data=null", string.Empty, string.Empty, false);
      return;
    }
    
    if(this.Data.poolItemId == null) {
      SVDebugLog.SplunkLog("EventBoardEventPoolItem.SetData Data.poolItemId=null", string.Empty, string.Empty, false);
    } 
    else {
      this.PoolItemId = this.Data.poolItemId;
    }

    if(this.Data.template == null) {
      SVDebugLog.SplunkLog("EventBoardEventPoolItem.SetData Data.template=null", string.Empty, string.Empty, false);
    }
    else {
      this.Template = this.Data.template;
    }

    // Weight evaluates to 0 when the proto gives none, and a weight of 0 keeps the item out of the
    // pool's eligible list and so out of its random picks.
    this.Weight = this.Data.weight.EvaluateOrDefault(0);
  }
  //-----------------------------------------------------------------------------------------------------------------

}
