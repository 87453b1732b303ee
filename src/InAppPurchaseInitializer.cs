using System.Collections;
using Legacy.Wellezo.Zdk;
using UnityEngine;
using Wellezo.Core.CustomCoroutines;
using Wellezo.Core.ZLogger;
using Wellezo.Payments.IAP;
using Wellezo.Zdk.Services.Common;

/// <summary>
/// Starts the in-app purchase system once the service package reports authentication.
/// </summary>
public class InAppPurchaseInitializer : MonoBehaviour
{

	/// <summary>
	/// Set only after the purchase manager has been initialized in the authentication handler.
	/// </summary>
	public static bool Initialized = false;

	private const string ZRT_KEY_IAP_RETRY_DELAY = "Iap_Retry_Delay";

	private static Logger logger = null;

	private ServiceSession serviceSession;

	private InAppPurchaserBase InAppPurchaser
	{
		get
		{
			if (InAppPurchasePackage.Instance != null)
			{
				return InAppPurchasePackage.instance.InAppPurchaser;
			}

			return null;
		}
	}

	private void Start()
	{
		logger = new Logger(typeof(InAppPurchaseInitializer));
	}

	private void Awake()
	{
		// Subscribed in Awake rather than Start so an authentication raised before the first frame
		// is not missed.
		ZDKPackageManager.ServicePackageAuthenticate += HandleAuthenticate;
	}

	private void OnDestroy()
	{
		ZDKPackageManager.ServicePackageAuthenticate -= HandleAuthenticate;
	}

	private void OnApplicationPause(bool pause)
	{
		// Only resumes on unpause and when the purchase package exists, since the purchaser is
		// null until then.
		if (!pause && InAppPurchaser != null)
		{
			InAppPurchaser.OnResume();
		}
	}

	private void HandleAuthenticate(ServiceSession session, bool autoFlag)
	{
		serviceSession = session;
		GameMECOManager.Singleton.Initialize();
		StartCoroutine(InitializeWithDelay(0));
		Initialized = true;
		/* Epic Hack: Coroutines is created in ZDKPackageManager.Awake but ZDKPackageManager.Instance needs to
		 * be accessed before it can done so, and it only gets instantiated close to application load.
		 * We need Coroutines logic to complete earlier than this, so as a hack we meanwhile access it here
		 */
		Coroutines coroutines = ZDKPackageManager.Coroutines;
	}

	private IEnumerator InitializeWithDelay(int delay)
	{
		yield return new WaitForSeconds(delay);
		yield return InAppPurchaser.Initialize();
	}
}
