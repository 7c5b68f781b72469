/*
 * Lesson base that plays on copies of scene objects: PrepareObjects turns off the main camera,
 * hides every scene element and instantiates one clone per lesson word, and LocalClear destroys
 * those clones and restores EasyTouch settings on reset or completion. Object lookups search the
 * clones instead of the original objects.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dramevio.PreSchool
{
	public abstract class LessonMiniGame : BaseLesson
	{
		protected ECamera _eCam;
		protected Camera _sceneCam;
		protected LayerMask _touchMask;
		protected LayerMask _touchMask3D;
		protected readonly List<InteractiveObject> _instantiatedObjects = new List<InteractiveObject>();
		protected InteractiveObjectsList _interactiveObjectsCollection;

		protected override void PrepareObjects()
		{
			base.PrepareObjects();

			if (_sceneCam == null)
			{
				_sceneCam = Camera.main;
			}

			if (_sceneCam != null)
			{
				_sceneCam.enabled = false;
			}

			_interactiveObjectsCollection = FindObjectOfType<InteractiveObjectsList>();
			// Scene originals stay hidden; lesson interaction goes to the clones made below.
			foreach (var interactiveObject in _interactiveObjectsCollection.Elements)
			{
				if (interactiveObject.GameObject != null)
				{
					interactiveObject.GameObject.SetActive(false);
				}
			}
			foreach ( var obj in _objects )
			{
				// Words without a scene element are logged and skipped, so the clone list can be
				// shorter than _objects.
				var sceneObj = _interactiveObjectsCollection.Elements.FirstOrDefault(wObj => wObj.WordID == obj.WordID);
				if (sceneObj == null)
				{
					Debug.LogErrorFormat("No Element for WordId {0}", obj.WordID);
					continue;
				}
				var prefabObject = sceneObj.Clone();
				if (sceneObj.GameObject != null)
				{
					var sceneGameObject = Instantiate(sceneObj.GameObject);
					prefabObject.GameObject = sceneGameObject;
				}
				prefabObject.Init();
				_instantiatedObjects.Add(prefabObject);
			}
			// These saved pickable layers are written back by LocalClear.
			_touchMask = EasyTouch.instance.pickableLayers2D;
			_touchMask3D = EasyTouch.instance.pickableLayers3D;
		}

		protected override void ResetLessonStateAndElements()
		{
			base.ResetLessonStateAndElements();
			LocalClear();
		}

		/// <summary>
		/// The completion callback runs inside base.Complete before the clones are destroyed, then
		/// the UI camera is set to clear with a solid colour.
		/// </summary>
		protected override void Complete()
		{
			base.Complete();
			LocalClear();
			CheckClearingCamera();
		}

		protected virtual void LocalClear()
		{
			EasyTouch.instance.touchCameras.Remove( _eCam );
			EasyTouch.instance.pickableLayers2D = _touchMask;
			EasyTouch.instance.pickableLayers3D = _touchMask3D;
			foreach (var obj in _instantiatedObjects)
			{
				if (obj.GameObject != null)
				{
					Destroy(obj.GameObject);
				}
			}
			_instantiatedObjects.Clear();
		}

		public override GameObject GetLessonObjectByWordId(string wordId)
		{
			// Requires a clone with this word id; Find returns null otherwise and reading
			// GameObject throws.
			return _instantiatedObjects.Find(item => item.WordID == wordId).GameObject;
		}

		public override InteractiveObject FindLessonObject(GameObject go)
		{
			return _instantiatedObjects.Find(item => item.GameObject == go);
		}
	
		private void CheckClearingCamera()
		{
			LocalUIObjects.Instance.UICamera.clearFlags = CameraClearFlags.Color;
			LocalUIObjects.Instance.UICamera.backgroundColor = new Color32(21, 168, 188, 255);
		}
	}
}
