namespace Dramevio.Core
{
    /// <summary>What a scene is opened with: its id and the parameter the caller gave.</summary>
    public class NavigationContext
    {
        public readonly string SceneId;
        public readonly object Params;

        public NavigationContext(string sceneId, object param)
        {
            SceneId = sceneId;
            Params = param;
        }
    }
}
