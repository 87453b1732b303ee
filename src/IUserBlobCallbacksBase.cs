/// <summary>The base of the user blob callbacks that SVGameManager accepts.</summary>
public interface IUserBlobCallbacksBase : IUserBlobCallbacksSimple
{
}
