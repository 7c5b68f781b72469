/*
 * Copies serialized saturation and add-color values into the icon renderer's two materials every
 * frame: the first material for the border, the second for the icon. Any change to these fields,
 * from script or animation, reaches the shader on the next frame. It can also spawn lock-splash
 * particles below the object.
 */
using Dramevio.PreSchool.Blocker;
using Dramevio.PreSchool.Map;
using Dramevio.PreSchool.Model;
using UnityEngine;

namespace Dramevio.PreSchool.Map
{
	public class TopicEffectController : MonoBehaviour
	{
		[SerializeField] private MeshRenderer _iconRenderer;
		[SerializeField] private float _borderSaturation = 1f;
		[SerializeField] private Color _borderAddColor = new Color(0,0,0,0);
		[SerializeField] private float _iconSaturation = 1f;
		[SerializeField] private Color _iconAddColor = new Color(0,0,0,0);

		public void PlayLockSplashParticles()
		{
			App.Instance.ParticlesManager.SpawnParticles("pp_lock_splash", transform.position + new Vector3(0, -1.83f, 0), default(Vector3));
		}

		public void Update()
		{
			// Renderer.materials returns this renderer's own material instances; at least two
			// materials are required.
			_iconRenderer.materials[0].SetFloat ("_Saturation", _borderSaturation);
			_iconRenderer.materials[0].SetColor ("_AddColor", _borderAddColor);

			_iconRenderer.materials[1].SetFloat ("_Saturation", _iconSaturation);
			_iconRenderer.materials[1].SetColor ("_AddColor", _iconAddColor);
		}
	}
}
