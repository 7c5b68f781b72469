// Stand-in for UnityEngine.SceneManagement.LoadSceneMode (Unity engine): single or additive scene load.
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}
}
