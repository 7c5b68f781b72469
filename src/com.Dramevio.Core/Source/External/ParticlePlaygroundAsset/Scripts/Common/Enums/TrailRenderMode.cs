/*
 * Trail facing: billboard, horizontal, vertical or a custom render scale.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum TrailRenderMode {
		Billboard,
		Horizontal,
		Vertical,
		CustomRenderScale
	}
	
}
