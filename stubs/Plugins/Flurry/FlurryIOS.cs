// Stand-in for the Flurry SDK's iOS settings: nothing to set here.
namespace Analytics
{
	public static class FlurryIOS
	{
		public static void SetDebugLogEnabled(bool enabled) { }
	}
}
