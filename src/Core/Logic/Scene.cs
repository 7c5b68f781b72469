using Dramevio.PreSchool.UI;
using UnityEngine;

namespace Dramevio.Core
{
    /// <summary>Base of the scene classes: the current scene, its canvas and overlays; DidLoad gets the navigation context when the scene starts.</summary>
    public class Scene : MonoBehaviour
    {
        public static Scene Instance { get; private set; }

        [SerializeField] private Canvas _canvas;
        [SerializeField] private BluredBackground _bluredBackground;
        [SerializeField] private OverloadSpriteHelper _overload;

        public Canvas Canvas
        {
            get { return _canvas; }
        }

        public BluredBackground BluredBackground
        {
            get { return _bluredBackground; }
        }

        protected virtual void Awake()
        {
            Instance = this;
        }

        protected virtual void Start()
        {
            DidLoad(NavigationService.TakeContext());
        }

        public virtual void DidLoad(NavigationContext context)
        {
        }

        public void ShowOverload()
        {
            _overload.SetSprite();
            _overload.gameObject.SetActive(true);
        }

        /// <summary>Back closes the top window when it allows it; true when no window holds it and the scene may go back.</summary>
        public virtual bool OnBackButton()
        {
            WindowManager windowManager = UnitySingleton<App>.Instance.WindowManager;
            AnimatedWindow window = windowManager.LastWindowInStack;
            if (windowManager.HardwareBackBlocked)
                return false;
            if (window == null)
                return true;
            if (window.HardwareBackable)
                windowManager.HideWindow();
            return false;
        }
    }
}
