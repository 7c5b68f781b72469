// Stand-in for UnityEngine.SerializeField (Unity engine): marks a private field as serialized (the stand-in copies and fills it).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
