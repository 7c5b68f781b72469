// Stand-in for UnityEngine.UnityException (Unity engine): engine error.
using System;

namespace UnityEngine
{
	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}
}
