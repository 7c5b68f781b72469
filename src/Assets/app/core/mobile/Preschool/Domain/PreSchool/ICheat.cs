/*
 * Describes a cheat by alias, path segments and keyboard hotkey.
 */
using UnityEngine;

namespace Dramevio.PreSchool
{
    public interface ICheat
    {
        string Alias { get; }
        string[] Path { get; }
        KeyCode Hotkey { get; }
    }
}
