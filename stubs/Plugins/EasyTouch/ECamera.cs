// Stand-in for EasyTouch's ECamera: a camera that EasyTouch picks objects through.
using UnityEngine;

public class ECamera
{
	public Camera camera;
	public bool guiCamera;

	public ECamera(Camera cam, bool gui = false)
	{
		camera = cam;
		guiCamera = gui;
	}
}
