// Stand-in for the Vuforia Engine runtime (PTC): starts at once with no camera; the trackers only keep their state.
using System;
using UnityEngine;

namespace Vuforia
{
	public enum FusionProviderType
	{
		VUFORIA_VISION_ONLY,
		VUFORIA_SENSOR_FUSION
	}

	public static class VuforiaRuntimeUtilities
	{
		public static void SetAllowedFusionProviders(FusionProviderType provider)
		{
			Debug.Log("Vuforia: fusion provider " + provider);
		}
	}

	public class VuforiaRuntime
	{
		public static readonly VuforiaRuntime Instance = new VuforiaRuntime();

		public bool HasInitialized { get; private set; }

		public void InitVuforia()
		{
			HasInitialized = true;
			Debug.Log("Vuforia: initialized (no camera)");
		}
	}

	public class VuforiaBehaviour : MonoBehaviour
	{
	}

	public class VuforiaManager
	{
		public static readonly VuforiaManager Instance = new VuforiaManager();

		public Transform ARCameraTransform
		{
			get { return Camera.main != null ? Camera.main.transform : new GameObject("ARCamera").transform; }
		}
	}

	// Started callbacks run when registered once the runtime is initialized, as Unity's started-state replay does.
	public class VuforiaARController
	{
		public static readonly VuforiaARController Instance = new VuforiaARController();

		public void RegisterVuforiaStartedCallback(Action callback)
		{
			if (VuforiaRuntime.Instance.HasInitialized)
				callback();
		}

		public void UnregisterVuforiaStartedCallback(Action callback)
		{
		}
	}

	public class DeviceTrackerARController
	{
		public static readonly DeviceTrackerARController Instance = new DeviceTrackerARController();

		public void RegisterTrackerStartedCallback(Action callback)
		{
			if (VuforiaRuntime.Instance.HasInitialized)
				callback();
		}

		public void UnregisterTrackerStartedCallback(Action callback)
		{
		}
	}

	public abstract class Tracker
	{
		public bool IsActive { get; private set; }

		public bool Start()
		{
			IsActive = true;
			return true;
		}
	}

	public class PositionalDeviceTracker : Tracker
	{
	}

	public class SmartTerrain : Tracker
	{
	}

	public class TrackerManager
	{
		public static readonly TrackerManager Instance = new TrackerManager();

		private readonly PositionalDeviceTracker _device = new PositionalDeviceTracker();
		private readonly SmartTerrain _terrain = new SmartTerrain();

		public T GetTracker<T>() where T : Tracker
		{
			return (_device as T) ?? (_terrain as T);
		}
	}
}
