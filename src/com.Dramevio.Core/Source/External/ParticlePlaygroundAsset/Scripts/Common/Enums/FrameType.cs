/*
 * Marks a frame as start, middle or end, numbered 0 to 2.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum FrameType{
		Start		=0,
		Middle		=1,
		End			=2
	}
	
}
