/// <summary>The user blob callbacks that components register with SVGameManager.</summary>
public interface IUserBlobCallbacks2 : IUserBlobCallbacksBase
{
}
