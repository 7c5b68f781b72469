/*
 * Each frame, in edit mode too, selects one cell of a tiled mask by writing scale and offset into
 * the material vector _textureName. The cell comes from the whole part of GridPosition.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool
{
    [ExecuteInEditMode]
    public class AnimateUiAlphaMask : MonoBehaviour
    {
        private Material _material;
        [SerializeField]
        private int _textureRows = 1;
        [SerializeField]
        private int _textureColums = 1;
        [SerializeField]
        private string _textureName = "_MaskTex_ST";

        public float GridPosition;
        private int _geridPos { get { return (int) GridPosition; } }
        private Vector4 _texUv;

        void Awake()
        {
            // x and y hold the per-cell scale; Update fills z and w with the offset.
            _texUv = new Vector4(1f / _textureColums, 1f / _textureRows, 0, 0);
            Image img = GetComponent<Image>();
            if (img != null)
            {
                _material = img.materialForRendering;
            }
            else
            {
                SpriteRenderer spr = GetComponent<SpriteRenderer>();
                _material = spr.material;
            }
        }

        void Update()
        {
            // Within a row, cells count from the right. With 4 columns, GridPosition 5.7 gives
            // cell 5, horizontal slot 2 and vertical slot 1, so z = 0.5 and w = y.
            int row = _textureColums - 1 - (_geridPos%_textureColums);
            int column = _geridPos/_textureColums;

            _texUv.z = _texUv.x*row; //x
            _texUv.w = _texUv.y*column; //y

            _material.SetVector(_textureName, _texUv);
        }
    }
}
