using UnityEngine;

namespace Dramevio.PreSchool
{
	/// <summary>Marks a string field as a fox phrase key (inspector picker only).</summary>
	public class PhoxPhraseSelectorAttribute : PropertyAttribute
	{
	}
}
