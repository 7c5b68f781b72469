/*
 * Empty LessonWidget subclass; DialogBubble creates it by this type to point at the mic.
 */
using UnityEngine;

namespace Dramevio.PreSchool {
    public class TapFinger : LessonWidget {
    }
}
