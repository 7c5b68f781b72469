/*
 * Pixel reading mode: Bilinear at 0 or Pixel32 at 1.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum PIXELMODEC{
		Bilinear		=0,
		Pixel32			=1
	}
	
}
