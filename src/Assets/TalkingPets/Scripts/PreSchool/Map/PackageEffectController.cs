/*
 * Copies three serialized colors onto the _Color property of the renderer's first three materials
 * every frame, so changes to the fields reach the mesh on the next frame. The renderer needs at
 * least three materials.
 */
using UnityEngine;

namespace Dramevio.PreSchool.Map
{
    public class PackageEffectController : MonoBehaviour
    {
        [SerializeField]
        private SkinnedMeshRenderer _iconRenderer;
        [SerializeField]
        private Color _innerColor = Color.white;
        [SerializeField]
        private Color _packageBookColor = Color.white;
        [SerializeField]
        private Color _flagColor = Color.white;

        public void Update()
        {
            _iconRenderer.materials[0].SetColor("_Color", _packageBookColor);
            _iconRenderer.materials[1].SetColor("_Color", _flagColor);
            _iconRenderer.materials[2].SetColor("_Color", _innerColor);
        }
    }
}
