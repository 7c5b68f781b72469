using System.Collections.Generic;
using System.Linq;
using Anima2D;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class EffectTargetSpriteMeshes : EffectTargetMaterials
    {
        public EffectTargetSpriteMeshes(List<SpriteMeshInstance> meshes)
            : base(meshes.SelectMany(mesh => mesh.sharedMaterials).Where(material => material != null).ToList())
        {
        }
    }
}
