/*
 * Action taken when finished: inactivate at 0 or destroy at 1.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum ONDONE{
		Inactivate	=0,
		Destroy		=1
	}
	
}
