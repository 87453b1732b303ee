/// <summary>
/// The caching thread's work: fill the method cache for every view model type, then tell whoever
/// waits for it.
/// </summary>
public partial class ViewModelCacheManager
{
	void BuildMethodInfoCache()
	{
		methodCache.Build();
		if (_cachingCompleteCallback != null)
		{
			_cachingCompleteCallback();
		}
	}
}
