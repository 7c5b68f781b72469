// Stand-in for UnityEngine.SystemInfo (Unity engine): answers about this machine (from .NET) and a plain graphics device.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class SystemInfo
	{
		// Stable per machine: a hash of the machine and user names.
		public static string deviceUniqueIdentifier
		{
			get
			{
				using (var sha = SHA1.Create())
				{
					byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
					var sb = new StringBuilder();
					foreach (byte b in hash)
						sb.Append(b.ToString("x2"));
					return sb.ToString();
				}
			}
		}

		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceModel { get { return "Stand-in PC (" + RuntimeInformation.OSArchitecture + ")"; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
		public static string graphicsDeviceName { get { return "Stand-in graphics device"; } }
		public static string graphicsDeviceVersion { get { return "Null 1.0"; } }
		public static int graphicsMemorySize { get { return 1024; } }
		public static bool graphicsMultiThreaded { get { return false; } }
		public static int maxTextureSize { get { return 16384; } }
		public static bool supports3DTextures { get { return true; } }
		public static int supportedRenderTargetCount { get { return 8; } }
	}
}
