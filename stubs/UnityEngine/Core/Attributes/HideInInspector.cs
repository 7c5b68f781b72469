// Stand-in for UnityEngine.HideInInspector (Unity engine): editor-only; no effect.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}
}
