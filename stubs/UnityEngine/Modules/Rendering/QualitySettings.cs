// Stand-in for UnityEngine.QualitySettings (Unity engine): settings are stored; nothing is rendered.
namespace UnityEngine
{
	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}
}
