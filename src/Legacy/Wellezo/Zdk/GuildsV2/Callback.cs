/*
 * Handler that a guild service call invokes with its typed CallbackArgs.
 */
namespace Legacy.Wellezo.Zdk.GuildsV2
{
	public delegate void Callback<T>(CallbackArgs<T> args) where T : ILoadJson, new();
}
