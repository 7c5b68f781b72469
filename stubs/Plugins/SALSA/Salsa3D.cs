// Stand-in for SALSA's Salsa3D (Crazy Minnow Studio): lip-sync holds the clip to speak; no face is animated, so Play does nothing.
using UnityEngine;

namespace CrazyMinnow.SALSA
{
	public class Salsa3D : MonoBehaviour
	{
		public AudioClip audioClip;

		public void SetAudioClip(AudioClip clip)
		{
			audioClip = clip;
		}

		public void Play()
		{
		}
	}
}
