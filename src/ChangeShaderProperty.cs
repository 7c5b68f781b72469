/*
 * Pushes Multipliervalue into the material's _Mult float every frame.
 */
using UnityEngine;

public class ChangeShaderProperty : MonoBehaviour {
	public Material _material;
	public float Multipliervalue=1.1f;
	void Update () {
		_material.SetFloat("_Mult", Multipliervalue);
	}
}
