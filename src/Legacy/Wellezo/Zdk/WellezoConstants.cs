/*
 * Holds the game's service configuration as static state: endpoint URLs, app and client
 * identifiers, locale parts, storage status codes, remote method names and minimum app versions.
 * Field initializers give defaults. The static constructor then runs once before first use and
 * overwrites most of them, choosing the client type and Meco client id from the Android device
 * maker and form factor. Most values have get/set properties so startup code can override them. A
 * few are computed on every read, such as the Pbr hostname, the bundle version and the device
 * advertising id, which goes through Android Java calls with fallbacks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Legacy.Wellezo.Zdk
{
	public static class WellezoConstants
	{
		static string appId = "YOUR_APP_ID";
		static string gameSkuId = "YOUR_APP_ID";
		static string dapiUrl = "https://api.gameservice.example/";
		static ZDKClientID clientId = ZDKClientID.iPad;
		static string userkeyLabel = "com.wellezo.zdkunity";
		static string deviceName = "iphone";
		static string facebookAppId = "YOUR_FACEBOOK_APP_ID";
		static string localeCode = "en_US";
		static string languageCode = "en";
		static string countryCode = "US";
		
		static string storage = "self";
		static string storageStatusCodeSuccess = "1.0";
		static string storageStatusCodeFailure = "0.0";
		static string storageStatusCodeFailureAuth = "2.0";

		/// <summary>
		/// The static constructor overwrites this with a URL that adds a storage path, as it does
		/// eosEnvironment and eosConfiguration below. C# runs these initializers before the static
		/// constructor, so the constructor's values are the ones in effect.
		/// </summary>
		static string storageUrl = "http://api.gameservice.example/";

		static string localizationUrl = "http://api.gameservice.example/localization/v1/localize";
		
		static string dnsPollingHost = "api.gameservice.example";
		
		static string bundleId = "com.wellezo.CastleMobileTest";
		static string packageSID = "ms-app://YOUR_PACKAGE_SID";
		
		static string eosEnvironment = "development";
		static string eosConfiguration = "development";
		
		public const string kWellezoUserSessionKeyUserID = "userId";
		public const string kWellezoUserSessionKeyPassword = "password";
		public const string kWellezoUserSessionKeyZID = "zid";
		public const string kWellezoUserSessionKeyToken = "token";
		public const string kWellezoUserSessionKeyExpiry = "expires";
		public const string kWellezoUserSessionKeyAppID = "appId";
		public const string kWellezoUserSessionKeySNID = "snid";
		
		public const string kWellezoDBSync = "ZDKDB.sync";
		public const string kWellezoGameStorageSet = "GameStorage.setUserBlob";
		public const string kWellezoGameStorageGet = "GameStorage.getUserBlobs";
		public const string kAuthRegisterDeviceFunction = "auth.registerDevice";
		public const string kAuthIssueToken = "auth.issueToken";
		
		public const string kWellezoAccountCreate 		= "account.create";
		public const string kWellezoAccountForgotPassword = "account.forgotPassword";
		public const string kAccounGetOrMigrateAndLogin = "account.getOrMigrateAndLogin";
		public const int MAX_TWEENS_SIZE = 2000;
		
		//GCM / amazon ADM
		public static string PushNotifSenderIdKindle;

		public static string gameTitle;
		
		//For Kochava tracking
		public static System.Collections.Generic.Dictionary<string, string> MobileAppTrackingInitParams; 

		/// <summary>
		/// Write-only. Only the value 2 makes PbrHostname consult the runtime settings; any other
		/// value, including the default 0, keeps the default hostname.
		/// </summary>
		public static int PbrHostnameVariant{set{ pbrHostnameVariant = value; }}
		private static int pbrHostnameVariant;
		private static string pbrDefaultHostname = "api.gameservice.example";
		private static string pbrInternalHostname = "internal.api.gameservice.example";
		/// <summary>
		/// With variant 2 it asks SVZRuntime for "pbrHostname", passing the default hostname as the
		/// fallback. It is evaluated on every read, so a later variant change takes effect at once,
		/// and PbrHostURI below follows it.
		/// </summary>
		public static string PbrHostname { get{ return pbrHostnameVariant == 2 ? SVZRuntime.GetOrDefault("pbrHostname", pbrDefaultHostname) : pbrDefaultHostname; } }
		public static string PbrHostURI { get{ return "https://" + PbrHostname + "/"; } }
		public static string PbrInternalHostname { get{ return pbrInternalHostname; } }

		public static string AppId { get{ return appId; } set{ appId = value; } }
		/// <summary>
		/// Reads tradeAppId, which is declared further down. The order does not matter here because
		/// a getter only runs after all initializers and the static constructor have run.
		/// </summary>
		public static string TradeAppId { get{ return tradeAppId; } set{ tradeAppId = value; } }
		public static string GameSkuId { get { return gameSkuId; } set { gameSkuId = value; } }
		public static string GameSkuVersion {
			get { return SVPlugin.GetBundleVersion(); }
		}
		public static string FacebookAppId { get{ return facebookAppId; } set{ facebookAppId = value; } }
		public static string DapiUrl { get{ return dapiUrl; } set{ dapiUrl = value; } }
		public static ZDKClientID ClientId { get{ return clientId; } set{ clientId = value; } }	
		
		public static string LocaleCode 
		{ 
			get{ 
				return localeCode; 
			} 
			// Also derives LanguageCode and CountryCode. "zh_TW" maps specially to "zh-hant" and
			// "TW"; any other value is split at its first underscore, so "pt_BR" gives "pt" and
			// "BR". A value with no underscore or starting with one, such as "fr" or "_X", leaves
			// both parts as they were. A null value is stored and then throws at IndexOf.
			set{ 
				localeCode = value; 
				if (localeCode == "zh_TW")
				{
					languageCode = "zh-hant";
					countryCode = "TW";
				}
				else
				{
					int index = value.IndexOf("_");
					if (index > 0)
					{
						languageCode = value.Substring(0, index);
						countryCode = value.Substring(index + 1);
					}
				}
			} 
		}
		
		public static string LanguageCode { get{ return languageCode; } }
		public static string CountryCode { get{ return countryCode; } }
		public static string EmailHost { get{ return "zdc"; } }
		public static string UserkeyLabel { get{ return userkeyLabel; } set{ userkeyLabel = value; } }
		public static string DeviceName { get{ return deviceName; } set{ deviceName = value; } }
		
		public static string Storage { get{ return storage; } }
		public static string StorageStatusCodeSuccess { get{ return storageStatusCodeSuccess; } }
		public static string StorageStatusCodeFailure { get{ return storageStatusCodeFailure; } }
		public static string StorageStatusCodeFailureAuth { get{ return storageStatusCodeFailureAuth; } }
		
		public static string StorageUrl { get{ return storageUrl; } set{ storageUrl = value; } }
		
		public static string GuildsUrlV2 { get{ return "guilds/v2"; } }

		static string profanityFilterUrl = "https://api.gameservice.example/profanityfilter";
		public static string ProfanityFilterUrl { get{ return profanityFilterUrl; } set{ profanityFilterUrl = value; } }
		
		public static string AuctionUrl { get{ return "auctions"; } }
		public static string FinderUrl { get{ return "finder"; } }
		/// <summary>
		/// Read from the SVProtoDatabase setting on every access; the explicit cast throws if that
		/// setting holds a non-string value.
		/// </summary>
		public static string LambdaUrl { get{ return (string)SVProtoDatabase.GetSetting("LambdaBasePBREndpoint"); } }

		static string schedulerUrl = "https://internal.api.gameservice.example/scheduler";
		public static string Scheduler { get{ return schedulerUrl; } set{ schedulerUrl = value; } }
		public static string LocalizationUrl { get { return localizationUrl; } set { localizationUrl = value; } }
		

		/// <summary>
		/// Backed by the public field mecoClientId further down, so writes through either name
		/// reach the same value. The static constructor sets it to 387, or 388 on Amazon Android
		/// devices.
		/// </summary>
		public static int MecoClientId { get{ return mecoClientId; } set{ mecoClientId = value; } }
		
		public static string MecoClientReceiptKey { get{ return mecoClientReceiptKey; } set{ mecoClientReceiptKey = value; } }
		
		public static string DnsPollingHost { get{ return dnsPollingHost; } set{ dnsPollingHost = value; } }
		
		public static string BundleId { get{ return bundleId; } set{ bundleId = value; } }
		
		public static string PackageSID { get{ return packageSID; } set{ packageSID = value; } }
		
		public static string EosEnvironment { get{ return eosEnvironment; } set{ eosEnvironment = value; } }
		public static string EosConfiguration { get{ return eosConfiguration; } set{ eosConfiguration = value; } }
		
		static string tradeAppId = "YOUR_APP_ID";
		
		static string platform = "android";
		public static string Platform
		{
			get
			{
				return platform;
			}
		}
		
		
		/// <summary>
		/// Readonly fields can only be assigned here or in the static constructor, which gives each
		/// its value. IsKindle stays false unless the Android maker check there matches Amazon.
		/// </summary>
		public static readonly string ZRuntimeGameHash;
		public static readonly string ZRuntimeClient;
		public static readonly string ZRuntimeAppName;
		public static readonly string ZRuntimeUser;
		public static readonly string ZRuntimePW;
		public static readonly bool ConversationServerUsesPlayerIDForThisGame;
		
		public static readonly string Apple = "Apple";
		public static readonly string Unity = "Unity";
		public static readonly string Amazon = "Amazon";
		public static readonly bool IsKindle;

		/// <summary>
		/// Minimum app versions per feature. The static constructor raises DLC, Oops and forced
		/// update to 42 and keeps the other two at 1.
		/// </summary>
		public static long AppVersionRequiredByCloudSync = 1;
		public static long AppVersionRequiredByDLC = 1;
		public static long AppVersionRequiredByForcedUpdate = 1;
		public static long AppVersionForLocalizationService = 1;
		public static long AppVersionRequiredByOops = 1;
		public static int mecoClientId;
		public static string mecoClientReceiptKey;
		
		//GCM / amazon ADM
		public static string PushNotifSenderId = "YOUR_GCM_SENDER_ID";
		
		//for HasOffers
		public static string HasOffersAdvertisementId = "YOUR_HASOFFERS_ADVERTISER_ID";
		public static string HasOffersConversionKey = "YOUR_HASOFFERS_CONVERSION_KEY";
		
		/// <summary>
		/// Amazon devices report "ADM"; every other platform, including non-Android ones, reports
		/// the "GCM" constant declared below.
		/// </summary>
		public static string PNClientPlatform
		{
			get
			{
				if (IsKindle)
				{
					return "ADM";
				}
				else
				{
					return pnClientPlatform;
				}
			}
		}
		
		/// <summary>
		/// Same value as googlePlayAdID; nothing is cached, so each read repeats the Java calls.
		/// </summary>
		public static string deviceAdvertisingID {
			get {
				return googlePlayAdID;
			}
		}
		
		/// <summary>
		/// Resolves the current Unity activity through JNI and asks the Google Play services
		/// AdvertisingIdClient for its id. Any exception, such as on a platform without Android
		/// Java or a device lacking that class, falls back to androidDeviceID. The value therefore
		/// degrades from advertising id to Android id to the SVSystemInfo identifier.
		/// </summary>
		public static string googlePlayAdID {
			get {
				try {
					AndroidJavaClass up = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
					AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject> ("currentActivity");
					
					AndroidJavaClass client = new AndroidJavaClass ("com.google.android.gms.ads.identifier.AdvertisingIdClient");
					AndroidJavaObject adInfo = client.CallStatic<AndroidJavaObject> ("getAdvertisingIdInfo", currentActivity);
					
					return adInfo.Call<string> ("getId").ToString ();
				} catch {
					return androidDeviceID;
				}
			}
		}
		
		/// <summary>
		/// Reads the android_id entry from Settings.Secure through the activity's content resolver;
		/// on any exception it returns SVSystemInfo.deviceUniqueIdentifier instead.
		/// </summary>
		public static string androidDeviceID {
			get {
				try {
					AndroidJavaClass up = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
					AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject> ("currentActivity");
					
					AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject> ("getContentResolver");
					AndroidJavaClass secure = new AndroidJavaClass ("android.provider.Settings$Secure");
					return secure.CallStatic<string> ("getString", contentResolver, "android_id");
				} catch {
					return SVSystemInfo.deviceUniqueIdentifier;
				}
			}
		}
		
		private const string pnClientPlatform = "GCM";
		/// <summary>
		/// Runs after all field initializers, so each assignment here replaces the matching
		/// initializer value. On Android the maker name from SVPlugin selects the client: an exact
		/// "Amazon" match gives Kindle, Meco id 388 and IsKindle. Otherwise SVUIHelper.IsTablet
		/// picks tablet or phone. Other platforms keep the iPad client and id 387.
		/// </summary>
		static WellezoConstants() {
			
			MecoClientId = 387;
			
			if ( Application.platform == RuntimePlatform.Android )
			{
				string mfgName = SVPlugin.GetManufacturer();
				if (mfgName == WellezoConstants.Amazon)
				{
					MecoClientId = 388;
					clientId = ZDKClientID.Kindle;
					IsKindle = true;
				}
				else if(SVUIHelper.IsTablet)
				{
					clientId = ZDKClientID.AndroidTablet;
				}
				else
				{
					clientId = ZDKClientID.AndroidPhone;
				}
			}
			
			ZRuntimeGameHash = "YOUR_ZRUNTIME_GAME_HASH";            
			appId = "YOUR_APP_ID";
			tradeAppId = "YOUR_APP_ID"; 
			ZRuntimeAppName = "barnstormer";
			ZRuntimePW = "YOUR_ZRUNTIME_PASSWORD";
			ZRuntimeUser = "YOUR_ZRUNTIME_USER";
			ZRuntimeClient = "prod-client";
			
			deviceName = UnityEngine.SystemInfo.deviceModel;
			// Writes the field directly, so the setter's language and country split does not run
			// and LanguageCode and CountryCode keep "en" and "US". .NET culture names use a
			// hyphen, which that split would not match anyway.
			localeCode = CultureInfo.CurrentCulture.Name;
			
			facebookAppId = "YOUR_FACEBOOK_APP_ID";
			MecoClientReceiptKey = "YOUR_MECO_RECEIPT_KEY";
			
			PushNotifSenderId = "YOUR_GCM_SENDER_ID";
			PushNotifSenderIdKindle = "YOUR_ADM_CLIENT_ID";
			
			gameTitle = "FarmVille: Tropic Escape";
			
			bundleId = "com.wellezo.FarmVilleTropicEscape";
			packageSID = "ms-app://YOUR_PACKAGE_SID";
			
			storageUrl = "http://api.gameservice.example/storage/v1/app/";
			
			eosEnvironment = "production";
			eosConfiguration = "current";
			
			dapiUrl = "https://api.gameservice.example/";
			userkeyLabel = "com.wellezo.zdkunity";
			dnsPollingHost = "api.gameservice.example";
			
			gameSkuId = "1235";
			
			AppVersionRequiredByCloudSync = 1;
			AppVersionRequiredByDLC = 42;
			AppVersionRequiredByOops = 42;
			AppVersionForLocalizationService = 1;
			ConversationServerUsesPlayerIDForThisGame = true;
			AppVersionRequiredByForcedUpdate = 42;
			
			storageStatusCodeSuccess = "1.0";
			// storageStatusCodeFailureAuth is not reassigned and keeps its "2.0" initializer.
			storageStatusCodeFailure = "0.0";   
		}
	}
}
