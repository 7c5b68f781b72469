// Stand-in for UnityEngine.AndroidJavaObject (Unity engine): a Java object on an Android device; the stand-in has no
// Java VM, so every call is logged and answers the default value.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		private readonly string _className;

		public AndroidJavaObject(string className, params object[] args)
		{
			_className = className;
			Log("new " + className, args);
		}

		internal AndroidJavaObject(string className, bool isClass)
		{
			_className = className;
		}

		public void Call(string methodName, params object[] args) { Log(methodName, args); }

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			Log(methodName, args);
			return default(ReturnType);
		}

		public void CallStatic(string methodName, params object[] args) { Log("static " + methodName, args); }

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			Log("static " + methodName, args);
			return default(ReturnType);
		}

		public FieldType Get<FieldType>(string fieldName)
		{
			Log("get " + fieldName, null);
			return default(FieldType);
		}

		public void Set<FieldType>(string fieldName, FieldType val) { Log("set " + fieldName, new object[] { val }); }

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			Log("get static " + fieldName, null);
			return default(FieldType);
		}

		public void SetStatic<FieldType>(string fieldName, FieldType val) { Log("set static " + fieldName, new object[] { val }); }

		public void Dispose() { }

		private void Log(string what, object[] args)
		{
			string list = args == null ? "" : string.Join(", ", Array.ConvertAll(args, a => a == null ? "null" : a.ToString()));
			Debug.Log("[Android stand-in] " + _className + ": " + what + "(" + list + ")");
		}
	}

	public delegate void AndroidJavaRunnable();
}
