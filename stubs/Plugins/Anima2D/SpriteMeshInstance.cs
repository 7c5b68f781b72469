// Stand-in for Anima2D's SpriteMeshInstance: a sprite mesh renderer holding its materials (nothing is drawn).
using UnityEngine;

namespace Anima2D
{
	public class SpriteMeshInstance : MonoBehaviour
	{
		public Material[] sharedMaterials = new Material[0];

		public Material sharedMaterial
		{
			get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
			set { sharedMaterials = new[] { value }; }
		}
	}
}
