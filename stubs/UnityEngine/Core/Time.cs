// Stand-in for UnityEngine.Time (Unity engine): frame time on the real clock, scaled by timeScale.
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch s_Clock = Stopwatch.StartNew();
		static double s_LastFrameReal = -1;
		static float s_TimeScale = 1f;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float smoothDeltaTime { get; private set; }
		public static float fixedTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		public static int frameCount { get; private set; }


		public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }

		public static float timeScale
		{
			get { return s_TimeScale; }
			set
			{
				if (value < 0f) throw new ArgumentException("Time.timeScale can't be negative");
				s_TimeScale = value;
			}
		}

		internal static void BeginFrame()
		{
			double now = s_Clock.Elapsed.TotalSeconds;
			double elapsed = s_LastFrameReal < 0 ? 1.0 / 60.0 : now - s_LastFrameReal;
			s_LastFrameReal = now;
			float unscaled = (float)Math.Min(elapsed, maximumDeltaTime);
			frameCount++;
			unscaledDeltaTime = unscaled;
			unscaledTime += unscaled;
			deltaTime = unscaled * s_TimeScale;
			time += deltaTime;
			smoothDeltaTime = frameCount <= 1 ? deltaTime : smoothDeltaTime * 0.8f + deltaTime * 0.2f;
		}


		internal static void Reset()
		{
			s_LastFrameReal = -1;
			s_TimeScale = 1f;
			time = 0f;
			deltaTime = 0f;
			unscaledTime = 0f;
			unscaledDeltaTime = 0f;
			smoothDeltaTime = 0f;
			fixedTime = 0f;
			frameCount = 0;
			fixedDeltaTime = 0.02f;
			maximumDeltaTime = 1f / 3f;
		}
	}
}
