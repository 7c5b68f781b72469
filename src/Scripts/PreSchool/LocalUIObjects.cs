using Dramevio.PreSchool.UI;
using UnityEngine;

namespace Dramevio.PreSchool
{
    /// <summary>The lesson scene's UI layer: camera, back/restart panel, tablet, backgrounds, dialog zones and the widgets created on its canvas.</summary>
    public class LocalUIObjects : MonoBehaviour
    {
        private const string WIDGETS_PATH = "Widgets/";

        [SerializeField] private Camera _uiCamera;
        [SerializeField] private Canvas _canvas;
        [SerializeField] private LeftButtonPanel _leftButtonPanel;
        [SerializeField] private Tablet _tablet;
        [SerializeField] private BluredBackground _bluredBackground;
        [SerializeField] private ImageFader _blackBackground;
        [SerializeField] private DialogActorZone _dialogZoneLeft;
        [SerializeField] private DialogActorZone _dialogZoneRight;
        [SerializeField] private GameObject _inventoryGO;

        public static LocalUIObjects Instance { get; private set; }

        public Camera UICamera { get { return _uiCamera; } }
        public LeftButtonPanel LeftButtonPanel { get { return _leftButtonPanel; } }
        public Tablet Tablet { get { return _tablet; } }
        public BluredBackground BluredBackground { get { return _bluredBackground; } }
        public ImageFader BlackBackground { get { return _blackBackground; } }
        public DialogActorZone DialogZoneLeft { get { return _dialogZoneLeft; } }
        public DialogActorZone DialogZoneRight { get { return _dialogZoneRight; } }
        public GameObject InventoryGO { get { return _inventoryGO; } }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        public T CreateWidget<T>() where T : LessonWidget
        {
            T prefab = Resources.Load<T>(WIDGETS_PATH + typeof(T).Name);
            return Instantiate(prefab, _canvas.transform, false);
        }
    }
}
