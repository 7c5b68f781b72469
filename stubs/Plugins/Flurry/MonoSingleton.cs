// Stand-in for the Flurry SDK's MonoSingleton: one component of the type, on its own kept object, made on first use.
using UnityEngine;

namespace Analytics
{
	public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
	{
		private static T _instance;

		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					GameObject singleton = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(singleton);
					_instance = singleton.AddComponent<T>();
				}
				return _instance;
			}
		}
	}
}
