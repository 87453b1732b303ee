using UnityEngine;

/// <summary>
/// Marks a farm object as temporary: it is ready to expire once its expiration time (a Unix time;
/// 0 means never) has passed.
/// </summary>
public class ExpiresInBehavior : MonoBehaviour
{
	public long ExpirationTime;

	public bool IsReadyToExpire()
	{
		return ExpirationTime > 0 && SVTime.CurrentUnix() >= ExpirationTime;
	}
}
