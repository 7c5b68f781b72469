// Stand-in for UnityEngine.Assertions.AssertionException (Unity engine): a failed Assert.
using System;

namespace UnityEngine.Assertions
{
	public class AssertionException : Exception
	{
		private readonly string _userMessage;

		public AssertionException(string message, string userMessage) : base(message)
		{
			_userMessage = userMessage;
		}

		public override string Message
		{
			get { return _userMessage != null ? base.Message + '\n' + _userMessage : base.Message; }
		}
	}
}
