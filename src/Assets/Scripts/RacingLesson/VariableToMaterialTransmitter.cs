/*
 * Pushes inspector-set colors and multipliers into three materials, so every renderer sharing one
 * of them shows the same tint and multiplier.
 */
using UnityEngine;

namespace Dramevio.PreSchool.RacingLesson
{
    /// <summary>
    /// Need for transmit some parameters to materials. 
    /// </summary>
    public class VariableToMaterialTransmitter : MonoBehaviour
    {
        [SerializeField]
        private Material _mat1;
        [SerializeField]
        private Color _mat1MainColor = Color.white;
        [Range(1, 3)]
        [SerializeField]
        private float _mat1Multiplier = 1.1f;

        [SerializeField]
        private Material _mat2;
        [SerializeField]
        private Color _mat2MainColor = Color.white;
        [Range(1, 3)]
        [SerializeField]
        private float _mat2Multiplier = 1.1f;

        [SerializeField]
        private Material _mat3;
        [SerializeField]
        private Color _mat3MainColor = Color.white;
        [Range(1, 3)]
        [SerializeField]
        private float _mat3Multiplier = 1.1f;

        /// <summary>
        /// Runs every frame, so inspector edits show up right away; each of the three materials has
        /// to be assigned, and each shader needs "_Color" and "_Mult" properties.
        /// </summary>
        private void Update()
        {
            _mat1.SetColor("_Color", _mat1MainColor);
            _mat1.SetFloat("_Mult", _mat1Multiplier);
            _mat2.SetColor("_Color", _mat2MainColor);
            _mat2.SetFloat("_Mult", _mat2Multiplier);
            _mat3.SetColor("_Color", _mat3MainColor);
            _mat3.SetFloat("_Mult", _mat3Multiplier);
        }
    }
}
