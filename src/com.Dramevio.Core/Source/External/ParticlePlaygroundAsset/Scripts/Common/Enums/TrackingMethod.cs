/*
 * Tracks by manipulator ID, which is 0, or by particle ID, which is 1.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum TrackingMethod
	{
		ManipulatorId,
		ParticleId
	}
	
}
