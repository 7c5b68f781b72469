/*
 * Copies the inspector color, saturation and outline settings to the first material of one
 * MeshRenderer on every frame, so changes made in the inspector or by animation show up at once.
 */
using UnityEngine;

public class FeedingLessonOutlineController : MonoBehaviour
{
    [SerializeField] private MeshRenderer _renderer;
    [SerializeField] private bool _outline;
    [SerializeField] private Color _baseColor = Color.white;
    [SerializeField] private Color _addColor = Color.white;
    [Range(0, 1)] [SerializeField] private float _saturation = 1;
    [SerializeField] private Color _outlineColor = Color.white;
    [Range(0, 1)] [SerializeField] private float _outlineWidht = 1;

    public void Update()
    {
        _renderer.materials[0].SetColor("_Color", _baseColor);
        _renderer.materials[0].SetColor("_AddColor", _addColor);
        _renderer.materials[0].SetFloat("_Saturation", _saturation);

        // The shader takes the outline switch as a float, 1 for on and 0 for off.
        _renderer.materials[0].SetFloat("_Outline", _outline ? 1 : 0);
        _renderer.materials[0].SetColor("_OutlineColor",_outlineColor);
        _renderer.materials[0].SetFloat("_OutlineWidth", _outlineWidht);
    }
}
