/*
 * Empty LessonWidget subclass that gives the dialog mic finger its own type.
 */
using UnityEngine;

namespace Dramevio.PreSchool {
    public class DialogMicFinger : LessonWidget {
    }
}
