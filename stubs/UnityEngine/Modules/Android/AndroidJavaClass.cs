// Stand-in for UnityEngine.AndroidJavaClass (Unity engine): a Java class on an Android device; calls are logged and
// answer the default value.
namespace UnityEngine
{
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true)
		{
			Debug.Log("[Android stand-in] class " + className);
		}
	}
}
