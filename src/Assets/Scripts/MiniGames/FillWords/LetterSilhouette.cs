/*
 * Holds one letter symbol for a silhouette and, on Awake, sets the _Value float to 1 on the
 * material of its child skinned mesh.
 */
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class LetterSilhouette : MonoBehaviour
    {
        [SerializeField] private char _symbol;
        private SkinnedMeshRenderer _meshRenderer;
        
        public char Symbol { get { return _symbol; } }
        
        private void Awake()
        {
            _meshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
            _meshRenderer.material.SetFloat("_Value", 1f);
        }

        public void SetHighlight(bool enable)
        {
        }
    }
}
