using System.Linq;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class EffectTargetsGroup : IEffectTargets
    {
        private readonly IEffectTargets[] _targets;

        public EffectTargetsGroup(params IEffectTargets[] targets)
        {
            _targets = targets;
        }

        public int Count { get { return _targets.Sum(target => target.Count); } }

        public void SetColor(string propertyName, Color color)
        {
            foreach (var target in _targets)
                target.SetColor(propertyName, color);
        }

        public void SetFloat(string propertyName, float coef)
        {
            foreach (var target in _targets)
                target.SetFloat(propertyName, coef);
        }

        public Color GetColorOfFirts(string propertyName)
        {
            var first = _targets.FirstOrDefault(target => target.Count > 0);
            return first != null ? first.GetColorOfFirts(propertyName) : Color.white;
        }

        public float GetFloatOfFirts(string propertyName)
        {
            var first = _targets.FirstOrDefault(target => target.Count > 0);
            return first != null ? first.GetFloatOfFirts(propertyName) : 0f;
        }
    }
}
