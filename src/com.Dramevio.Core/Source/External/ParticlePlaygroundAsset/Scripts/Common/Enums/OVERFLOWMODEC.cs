/*
 * Reference frames for overflow: source transform is 0, world is 1 and source point is 2.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum OVERFLOWMODEC {
		SourceTransform =0,
		World =1,
		SourcePoint =2
	}
	
}
