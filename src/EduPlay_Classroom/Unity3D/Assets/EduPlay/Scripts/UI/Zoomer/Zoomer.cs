/*
 * Shows a zoom overlay on the scene canvas. CreateInstance instantiates the "Zoomer/zoomer"
 * resource prefab, parents it to the canvas, assigns the UI camera and calls Initialize, which
 * creates hidden Mic and ZoomerTitle widgets that follow their pivots through ObjectTagger.
 * SetContents clones the given object, strips IgnoreInZoomer parts, activates a ShowInZoomer part
 * and hands the clone to ZoomerContainer. The widgets are not children of the zoomer, so OnDestroy
 * destroys them explicitly.
 */
using Dramevio.Core;
using Dramevio.PreSchool;
using UnityEngine;

namespace Preschool.Zoomer
{
    public class Zoomer : MonoBehaviour
    {
        private Camera _camera;
        private Mic _mic;
        private ZoomerTitle _title;

        [SerializeField]
        private Transform _micPivot;
        [SerializeField]
        private Transform _starsPivot;
        [SerializeField]
        private Transform _titlePivot;
        [SerializeField]
        private ZoomerContainer _container;
        [SerializeField]
        private SpriteRenderer _fader;

        void Initialize()
        {
            _mic = LocalUIObjects.Instance.CreateWidget<Mic>();
            _mic.gameObject.SetActive(false);
            // Uses _camera, so it must already be assigned, which CreateInstance does before
            // calling Initialize.
            _mic.gameObject.GetComponent<ObjectTagger>().Follow(Scene.Instance.Canvas, _micPivot.transform, _camera);

            _title = LocalUIObjects.Instance.CreateWidget<ZoomerTitle>();
            _title.gameObject.SetActive(false);
            _title.GetComponent<ObjectTagger>().Follow(Scene.Instance.Canvas, _titlePivot.transform, _camera);
        }

        public static Zoomer CreateInstance()
        {
            Zoomer zoomer = (Object.Instantiate(Resources.Load("Zoomer/zoomer")) as GameObject).GetComponent<Zoomer>();
            // Setting transform.parent keeps the world position, so local scale and position are
            // reset right after to place the zoomer at the canvas origin.
            zoomer.transform.parent = Scene.Instance.Canvas.transform;
            zoomer.transform.localScale = Vector3.one;
            zoomer.transform.localPosition = Vector3.zero;
            zoomer._camera = LocalUIObjects.Instance.UICamera;
            zoomer.Initialize();

            return zoomer;
        }

        void OnDestroy()
        {
            UnityEngine.Object.Destroy(_mic.gameObject);
            UnityEngine.Object.Destroy(_title.gameObject);
        }

        /// <summary>
        /// Hides only the mic; the title keeps its state.
        /// </summary>
        public void ShowNothing()
        {
            _mic.gameObject.SetActive(false);
        }

        public void HideMic()
        {
            if (_mic != null)
            {
                _mic.gameObject.SetActive(false);
            }
            else
            {
                Debug.LogError("no mic GameObject");
            }
        }

        public Mic ShowMic()
        {
            _mic.gameObject.SetActive(true);
            return _mic;
        }

        public void SetContents(GameObject go, bool showFader = true)
        {
            if (go != null)
            {
                // Works on a clone, so the source object is never modified.
                go = Object.Instantiate(go);
                foreach (var destroyObject in go.GetComponentsInChildren<IgnoreInZoomer>(true))
                {
                    // Object.Destroy takes effect at the end of the frame, so the removed parts
                    // still exist while the rest of this call runs.
                    Object.Destroy(destroyObject.gameObject);
                }

                // Only the first ShowInZoomer found is activated; the true argument includes
                // inactive children in the search.
                var showObject = go.GetComponentInChildren<ShowInZoomer>(true);
                if (showObject != null)
                {
                    showObject.gameObject.SetActive(true);
                }

                _container.SetContents(go, LocalUIObjects.Instance.UICamera);

                _fader.enabled = showFader;
            }
            else
            {
                Debug.LogError("Failed to set content for zoomer. GameObject is NULL");
            }
        }

        public void SetTitle(string title)
        {
            // An empty title hides the title widget; a null title throws on Length.
            if (title.Length > 0)
            {
                _title.gameObject.SetActive(true);
                _title.Text = title;
            }
            else
            {
                _title.gameObject.SetActive(false);
            }
        }

        public void SetContentAnimationTrigger(string trigger)
        {
            _container.SetAnimationTrigger(trigger);
        }

        public void SetContentAnimatorActive(bool flag)
        {
            _container.SetAnimatorActive(flag);
        }
    }
}
