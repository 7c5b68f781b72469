// Stand-in for UnityEngine.Caching (Unity engine): the asset-bundle download cache, always empty.
namespace UnityEngine
{
	public static class Caching
	{
		public static bool ready { get { return true; } }
		public static bool compressionEnabled { get; set; } = true;

		public static bool ClearCache() { return true; }
		public static bool ClearCache(int expiration) { return true; }
	}
}
