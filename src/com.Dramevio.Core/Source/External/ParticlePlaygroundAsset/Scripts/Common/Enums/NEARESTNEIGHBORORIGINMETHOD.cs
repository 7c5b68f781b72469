/*
 * Origin for nearest-neighbor ordering: source point, a Vector3 or a Transform.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum NEARESTNEIGHBORORIGINMETHOD {
		SourcePoint =0,
		Vector3 =1,
		Transform =2
	}
	
}
