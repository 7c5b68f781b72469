/*
 * Sets named color or float properties on every target in a group and reads them back from the
 * first.
 */
using UnityEngine;

namespace Dramevio.PreSchool
{
    public interface IEffectTargets
    {
        int Count { get; }

        void SetColor(string propertyName, Color color);

        void SetFloat(string propertyName, float coef);

        Color GetColorOfFirts(string propertyName);

        float GetFloatOfFirts(string propertyName);
    }
}
