using UnityEngine;

namespace Dramevio.PreSchool {
    /// <summary>Base of the lesson UI widgets that LocalUIObjects.CreateWidget creates (prefab "Widgets/&lt;Type&gt;").</summary>
    public class LessonWidget : MonoBehaviour {
    }
}
