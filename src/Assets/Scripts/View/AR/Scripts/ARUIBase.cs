/*
 * Holds the AR screen's UI. Init wires the restart and close buttons to caller callbacks and hides
 * restart, and AddUI places other UI under a shared container.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Dramevio.PreSchool.AR
{
    public class ARUIBase : MonoBehaviour
    {
        [SerializeField]
        private Camera _uiCamera;
        [SerializeField]
        private Transform _childUIParent;

        [SerializeField]
        private Button _restartButton;
        [SerializeField]
        private Button _closeButton;

        [SerializeField]
        private GameObject _planeFinder;
        public GameObject PlaneFinderHint
        {
            get
            {
                return _planeFinder;
            }
        }

        private System.Action _onReplaceAction;
        private System.Action _onCloseAction;

        /// <summary>
        /// Each call adds the listeners again, so after a second Init every click runs its callback
        /// twice.
        /// </summary>
        public void Init(System.Action onReplace, System.Action onClose)
        {
            _onReplaceAction = onReplace;
            _onCloseAction = onClose;
            _restartButton.onClick.AddListener(OnReplace);
            _closeButton.onClick.AddListener(OnClose);

            _restartButton.gameObject.SetActive(false);
        }


        /// Click handler on "Replace" button
        private void OnReplace()
        {
            // Null callbacks passed to Init are allowed and make the click do nothing.
            if (_onReplaceAction != null)
            {
                _onReplaceAction();
            }
        }

        /// Click handler on "Close" button     
        private void OnClose()
        {
            if (_onCloseAction != null)
            {
                _onCloseAction();
            }
        }

        /// Add new UI to scene
        public void AddUI(Transform obj)
        {
            // The local reset snaps the object to the container's origin with no rotation and unit
            // scale. A zero sizeDelta makes its rect equal its anchor area. obj must have a
            // RectTransform.
            obj.SetParent(_childUIParent);
            obj.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
            obj.localPosition = Vector3.zero;
            obj.localRotation = Quaternion.identity;
            obj.localScale = Vector3.one;
        }
    }

}
