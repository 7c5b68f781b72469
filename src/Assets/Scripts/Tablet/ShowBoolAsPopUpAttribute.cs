using UnityEngine;

namespace Dramevio.PreSchool
{
    /// <summary>Shows a bool as a two-item popup in the inspector (inspector only).</summary>
    public class ShowBoolAsPopUpAttribute : PropertyAttribute
    {
        public ShowBoolAsPopUpAttribute(string label, string trueText, string falseText)
        {
        }
    }
}
