// Stand-in for UnityEngine.MissingReferenceException (Unity engine): access to a destroyed object.
using System;

namespace UnityEngine
{
	public class MissingReferenceException : Exception
	{
		public MissingReferenceException() { }
		public MissingReferenceException(string message) : base(message) { }
	}
}
