// Stand-in for UnityEngine.ExecuteInEditMode (Unity engine): runs scripts in the editor; no effect in a player.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}
}
