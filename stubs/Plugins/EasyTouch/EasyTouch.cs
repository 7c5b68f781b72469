// Stand-in for EasyTouch (Hedgehog Team): the gestures come from the host's taps and drags (UnityEngine.StandIn.Host.Tapped/Dragged);
// a drag starts on the picked object, moves once to the target's screen point (On_Drag) and ends there.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

public class EasyTouch : MonoBehaviour
{
	public delegate void SimpleTapHandler(Gesture gesture);
	public delegate void DoubleTapHandler(Gesture gesture);
	public delegate void DoubleTap2FingersHandler(Gesture gesture);
	public delegate void DragStartHandler(Gesture gesture);
	public delegate void DragHandler(Gesture gesture);
	public delegate void DragEndHandler(Gesture gesture);

	public static event SimpleTapHandler On_SimpleTap;
	public static event DoubleTapHandler On_DoubleTap;
	public static event DoubleTap2FingersHandler On_DoubleTap2Fingers;
	public static event DragStartHandler On_DragStart;
	public static event DragHandler On_Drag;
	public static event DragEndHandler On_DragEnd;

	// Two taps on one object within this time make a double tap.
	private const float DOUBLE_TAP_TIME = 0.3f;

	private static EasyTouch _instance;
	private static GameObject _lastTapped;
	private static float _lastTapTime = -1f;

	public bool enable = true;
	public List<ECamera> touchCameras = new List<ECamera>();
	public LayerMask pickableLayers3D = -1;
	public LayerMask pickableLayers2D = -1;

	static EasyTouch()
	{
		Host.Tapped += Tap;
		Host.Dragged += Drag;
	}

	public static EasyTouch instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject touchObject = new GameObject("EasyTouch");
				DontDestroyOnLoad(touchObject);
				_instance = touchObject.AddComponent<EasyTouch>();
			}
			return _instance;
		}
	}

	public static void AddCamera(Camera camera, bool guiCamera = false)
	{
		instance.touchCameras.Add(new ECamera(camera, guiCamera));
	}

	private static void Tap(GameObject picked)
	{
		if (!instance.enable)
			return;
		Gesture gesture = new Gesture(picked, picked);
		bool doubleTap = picked == _lastTapped && Time.unscaledTime - _lastTapTime <= DOUBLE_TAP_TIME;
		_lastTapped = picked;
		_lastTapTime = Time.unscaledTime;
		if (On_SimpleTap != null)
			On_SimpleTap(gesture);
		if (doubleTap && On_DoubleTap != null)
			On_DoubleTap(gesture);
	}

	private static void Drag(GameObject picked, GameObject target)
	{
		if (!instance.enable)
			return;
		if (On_DragStart != null)
			On_DragStart(new Gesture(picked, picked));
		if (On_Drag != null)
			On_Drag(new Gesture(picked, target));
		if (On_DragEnd != null)
			On_DragEnd(new Gesture(picked, target));
	}
}
