// Stand-in for UnityEngine.DisallowMultipleComponent (Unity engine): AddComponent refuses a second component of the type.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class DisallowMultipleComponent : Attribute
	{
	}
}
