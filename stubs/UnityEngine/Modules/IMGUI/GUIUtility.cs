// Stand-in for UnityEngine.GUIUtility (Unity engine): immediate-mode GUI state; no control ever has focus.
using System;

namespace UnityEngine
{
	public static class GUIUtility
	{
		public static int keyboardControl { get; set; }
		public static int hotControl { get; set; }

		public static object GetStateObject(Type t, int controlID)
		{
			return Activator.CreateInstance(t);
		}
	}
}
