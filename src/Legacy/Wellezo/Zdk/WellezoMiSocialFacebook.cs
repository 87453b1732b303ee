using System;

namespace Legacy.Wellezo.Zdk
{
	/// <summary>
	/// The SDK's Facebook channel. No Facebook sign-in happens in this build, so no permission is
	/// ever granted and the events are raised by no login.
	/// </summary>
	public static class WellezoMiSocialFacebook
	{
		/// <summary>Raised with whether a Facebook login attempt succeeded.</summary>
		public static event Action<bool> FacebookLoginAttempted;

		/// <summary>Raised with the error code of a failed Facebook login.</summary>
		public static event Action<string> FacebookLoginError;

		/// <summary>The experiment variant that decides whether the login asks for the email permission.</summary>
		public static int FB_Email_Permission_Variant;

		/// <summary>Whether the player granted the friends-list permission.</summary>
		public static bool FBFriendsPermission
		{
			get { return false; }
		}
	}
}
