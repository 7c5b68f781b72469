/*
 * Each frame writes the saturation value into the canvas renderer's material, fetching that
 * material first if none is held yet.
 */
using UnityEngine; 
 
namespace Dramevio.PreSchool {
public class MetascreenButton : MonoBehaviour
{
	private Material _material;

	[SerializeField]
	private float _saturation = 1f;

	private void Update()
	{
		if (_material)
		{
			_material.SetFloat("_Saturation", _saturation);
			return;
		}
		_material = GetComponent<CanvasRenderer>().GetMaterial();
	}
}
}
