// Stand-in for UnityEngine.Assertions.Assert (Unity engine): checks that throw AssertionException when they fail.
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
	public static class Assert
	{
		public static void IsTrue(bool condition) { IsTrue(condition, null); }
		public static void IsTrue(bool condition, string message) { if (!condition) Fail("Value was False", message); }
		public static void IsFalse(bool condition) { IsFalse(condition, null); }
		public static void IsFalse(bool condition, string message) { if (condition) Fail("Value was True", message); }

		public static void IsNull(object value) { IsNull(value, null); }
		public static void IsNull(object value, string message) { if (!IsNullLike(value)) Fail("Value was not Null", message); }
		public static void IsNotNull(object value) { IsNotNull(value, null); }
		public static void IsNotNull(object value, string message) { if (IsNullLike(value)) Fail("Value was Null", message); }

		public static void AreEqual<T>(T expected, T actual) { AreEqual(expected, actual, null); }

		public static void AreEqual<T>(T expected, T actual, string message)
		{
			if (!EqualityComparer<T>.Default.Equals(expected, actual))
				Fail("Values are not equal.\nExpected: " + expected + " == " + actual, message);
		}

		public static void AreNotEqual<T>(T expected, T actual) { AreNotEqual(expected, actual, null); }

		public static void AreNotEqual<T>(T expected, T actual, string message)
		{
			if (EqualityComparer<T>.Default.Equals(expected, actual))
				Fail("Values are equal.\nExpected: " + expected + " != " + actual, message);
		}

		// Unity objects that were destroyed count as null.
		private static bool IsNullLike(object value)
		{
			var unityObject = value as Object;
			if (unityObject is Object)
				return unityObject == null;
			return value == null;
		}

		private static void Fail(string assertionMessage, string userMessage)
		{
			throw new AssertionException(assertionMessage, userMessage);
		}
	}
}
