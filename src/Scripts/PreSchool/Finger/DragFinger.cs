/*
 * Empty LessonWidget subclass that gives the drag finger widget its own type.
 */
using UnityEngine;

namespace Dramevio.PreSchool {
    public class DragFinger : LessonWidget {
    }
}
