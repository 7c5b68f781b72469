// Stand-in for UnityEngine.Camera (Unity engine): renders nothing; projects between world, viewport and screen with
// real orthographic/perspective maths from its transform and the screen size.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		private float? _aspect;

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public float aspect
		{
			get { return _aspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
			set { _aspect = value; }
		}

		public void ResetAspect() { _aspect = null; }

		private float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		private float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		public Rect pixelRect
		{
			get
			{
				Rect r = rect;
				return new Rect(r.x * TargetWidth, r.y * TargetHeight, r.width * TargetWidth, r.height * TargetHeight);
			}
		}

		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }

		// The first enabled, active camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera camera in Enabled())
					if (camera.CompareTag("MainCamera"))
						return camera;
				return null;
			}
		}

		// Unity sets this while a camera renders; outside rendering the stand-in answers the main camera.
		public static Camera current { get { return main; } }

		public static Camera[] allCameras { get { return Enabled().ToArray(); } }
		public static int allCamerasCount { get { return Enabled().Count; } }

		private static List<Camera> Enabled()
		{
			var result = new List<Camera>();
			foreach (Camera camera in FindObjectsOfType<Camera>())
				if (camera != null && camera.isActiveAndEnabled)
					result.Add(camera);
			result.Sort((a, b) => a.depth.CompareTo(b.depth));
			return result;
		}

		public void Render() { }

		// Viewport (0..1, z = distance along the view) <-> camera space.
		private Vector3 ViewportToLocal(Vector3 v)
		{
			float halfHeight = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * v.z;
			float halfWidth = halfHeight * aspect;
			return new Vector3((v.x * 2f - 1f) * halfWidth, (v.y * 2f - 1f) * halfHeight, v.z);
		}

		private Vector3 LocalToViewport(Vector3 local)
		{
			float halfHeight = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * local.z;
			float halfWidth = halfHeight * aspect;
			if (halfHeight == 0f || halfWidth == 0f)
				return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(local.x / halfWidth * 0.5f + 0.5f, local.y / halfHeight * 0.5f + 0.5f, local.z);
		}

		private Vector3 WorldToLocal(Vector3 world)
		{
			return Quaternion.Inverse(transform.rotation) * (world - transform.position);
		}

		private Vector3 LocalToWorld(Vector3 local)
		{
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 position) { return LocalToViewport(WorldToLocal(position)); }
		public Vector3 ViewportToWorldPoint(Vector3 position) { return LocalToWorld(ViewportToLocal(position)); }

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 direction = orthographic ? transform.rotation * Vector3.forward : (origin - transform.position).normalized;
			return new Ray(origin, direction);
		}

		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}

	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
}
