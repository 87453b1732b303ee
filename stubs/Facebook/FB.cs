// Stands in for the Facebook SDK for Unity (Facebook.Unity): its entry point. No Facebook sign-in
// happens in this build.
namespace Facebook.Unity
{
	public static class FB
	{
	}
}
