// Stand-in for the Flurry SDK's Android settings: nothing to set here.
namespace Analytics
{
	public static class FlurryAndroid
	{
		public static void SetLogEnabled(bool enabled) { }
	}
}
