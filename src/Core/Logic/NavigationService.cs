using UnityEngine.SceneManagement;

namespace Dramevio.Core
{
    /// <summary>Opens a scene by its id; the scene gets the parameter in its DidLoad.</summary>
    public static class NavigationService
    {
        private static NavigationContext _pending;

        public static void Navigate(string sceneId, object param = null)
        {
            _pending = new NavigationContext(sceneId, param);
            SceneManager.LoadScene(sceneId);
        }

        /// <summary>The context of the last Navigate, once; a scene opened otherwise gets an empty one.</summary>
        public static NavigationContext TakeContext()
        {
            NavigationContext context = _pending ?? new NavigationContext(SceneManager.GetActiveScene().name, null);
            _pending = null;
            return context;
        }
    }
}
