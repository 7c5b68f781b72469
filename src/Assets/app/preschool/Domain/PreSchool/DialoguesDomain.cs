/*
 * Lists dialogue modes: listen, repeat one actor's lines, or repeat all.
 */
using UnityEngine;

namespace Dramevio.PreSchool
{
    public enum DialogType
    {
        Listen,
        RepeatActor1,
        RepeatActor2,
        RepeatAll,
    }
}
