// Stand-in for EasyTouch's Gesture: the picked object and the screen positions of a tap or of a drag from one object to another.
using UnityEngine;

public class Gesture
{
	public GameObject pickedObject;
	public Vector2 startPosition;
	public Vector2 position;
	public Vector2 swipeVector;
	public float swipeLength;

	public Gesture()
	{
	}

	public Gesture(GameObject picked, GameObject at)
	{
		pickedObject = picked;
		startPosition = ScreenPoint(picked);
		position = ScreenPoint(at);
		swipeVector = position - startPosition;
		swipeLength = swipeVector.magnitude;
	}

	private static Vector2 ScreenPoint(GameObject go)
	{
		Camera camera = Camera.main;
		return go == null || camera == null ? Vector2.zero : (Vector2)camera.WorldToScreenPoint(go.transform.position);
	}

	public Vector3 GetTouchToWorldPoint(float z)
	{
		return Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y, z));
	}
}
