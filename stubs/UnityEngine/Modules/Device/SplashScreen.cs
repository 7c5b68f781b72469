// Stand-in for UnityEngine.Rendering.SplashScreen (Unity engine): the start-up logo screen, already finished.
namespace UnityEngine.Rendering
{
	public static class SplashScreen
	{
		public static bool isFinished { get { return true; } }

		public static void Begin() { }
		public static void Draw() { }
		public static void Stop(StopBehavior stopBehavior) { }

		public enum StopBehavior { StopImmediate = 0, FadeOut = 1 }
	}
}
