using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class EffectTargetMaterials : IEffectTargets
    {
        private readonly List<Material> _materials;

        public EffectTargetMaterials(List<Material> materials)
        {
            _materials = materials;
        }

        public int Count { get { return _materials.Count; } }

        public void SetColor(string propertyName, Color color)
        {
            foreach (var material in _materials)
                material.SetColor(propertyName, color);
        }

        public void SetFloat(string propertyName, float coef)
        {
            foreach (var material in _materials)
                material.SetFloat(propertyName, coef);
        }

        public Color GetColorOfFirts(string propertyName)
        {
            return _materials.Count > 0 ? _materials[0].GetColor(propertyName) : Color.white;
        }

        public float GetFloatOfFirts(string propertyName)
        {
            return _materials.Count > 0 ? _materials[0].GetFloat(propertyName) : 0f;
        }
    }
}
