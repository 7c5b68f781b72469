/*
 * Writes the serialized saturation into the canvas material's _Saturation property every frame,
 * fetching the material lazily until one is returned.
 */
using UnityEngine;

namespace Dramevio.PreShool
{
    public class MetascreenButton : MonoBehaviour
    {
        Material _material;
        [SerializeField] float _saturation = 1;
        
        void Update()
        {
            if (_material)
            {
                _material.SetFloat("_Saturation", _saturation);
            }
            else
            {
                _material = GetComponent<CanvasRenderer>().GetMaterial();
            }
        }
    }
    
    
}
