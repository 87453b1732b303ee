using UnityEngine;

namespace Legacy.Wellezo.Zdk
{
	/// <summary>
	/// The SDK's scene object, kept across scene loads, that its components hang on.
	/// </summary>
	public class ZDKComponent : MonoBehaviour
	{
		public static ZDKComponent Singleton { get; private set; }

		/// <summary>
		/// Creates the SDK object on the first call; later calls return the same one.
		/// </summary>
		public static ZDKComponent Initialize()
		{
			if (Singleton == null)
			{
				GameObject go = new GameObject("ZDK");
				DontDestroyOnLoad(go);
				Singleton = go.AddComponent<ZDKComponent>();
			}
			return Singleton;
		}

		/// <summary>
		/// The SDK signs the player in (anonymously) once its object runs, and reports the service
		/// packages authenticated.
		/// </summary>
		void Start()
		{
			ZDKPackageManager.Authenticate();
		}
	}
}
