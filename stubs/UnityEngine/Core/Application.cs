// Stand-in for UnityEngine.Application (Unity engine): paths, platform (Linux player, or the RuntimePlatform named by
// DRAMEVIO_PLATFORM, e.g. Android), log events, OpenURL/Quit logged.
using System;
using System.IO;

namespace UnityEngine
{
	public delegate void LogCallback(string condition, string stackTrace, LogType type);

	public static class Application
	{
		public static event LogCallback logMessageReceived;
		public static event LogCallback logMessageReceivedThreaded;

		internal static bool s_QuitRequested;

		[ThreadStatic] static bool t_InLogHandler;

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			if (t_InLogHandler) return;
			t_InLogHandler = true;
			try
			{
				LogCallback threaded = logMessageReceivedThreaded;
				if (threaded != null) threaded(condition, stackTrace, type);
				LogCallback main = logMessageReceived;
				if (main != null) main(condition, stackTrace, type);
			}
			catch (Exception e)
			{
				Console.Out.WriteLine("Exception in a log handler: " + e);
			}
			finally
			{
				t_InLogHandler = false;
			}
		}

		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("DRAMEVIO_DATA");
				if (string.IsNullOrEmpty(dir))
					dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dramevio");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static string temporaryCachePath
		{
			get
			{
				string dir = Path.Combine(Path.GetTempPath(), "dramevio-cache");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static string dataPath
		{
			get
			{
				string root = StandIn.Host.ProjectRoot();
				return root != null ? Path.Combine(root, "src") : AppContext.BaseDirectory.TrimEnd('/', '\\');
			}
		}

		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

		public static RuntimePlatform platform
		{
			get
			{
				RuntimePlatform named;
				return Enum.TryParse(Environment.GetEnvironmentVariable("DRAMEVIO_PLATFORM"), out named) ? named : RuntimePlatform.LinuxPlayer;
			}
		}
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return false; } }
		public static string version { get; set; } = "1.0";
		public static string identifier { get { return "com.dramevio.preschool"; } }
		public static string productName { get { return "Dramevio PreSchool"; } }
		public static string companyName { get { return "Dramevio"; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; } = true;
		public static int loadedLevel { get { return SceneManagement.SceneManager.GetActiveScene().buildIndex; } }
		public static string loadedLevelName { get { return SceneManagement.SceneManager.GetActiveScene().name; } }

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		public static void Quit() { Quit(0); }
		public static void Quit(int exitCode)
		{
			if (s_QuitRequested) return;
			Debug.Log("Application.Quit(" + exitCode + ")");
			s_QuitRequested = true;
			foreach (Object o in StandIn.Engine.FindObjects(typeof(MonoBehaviour), true))
				StandIn.Lifecycle.CallMessage(o, "OnApplicationQuit");
		}

	}
}
