using System;
using UnityEngine;

namespace Dramevio.PreSchool
{
	/// <summary>Hides a field in the inspector of the named lesson classes (inspector only).</summary>
	public class SkipPropertyForClassesAttribute : PropertyAttribute
	{
		public SkipPropertyForClassesAttribute(params Type[] classes)
		{
		}
	}
}
