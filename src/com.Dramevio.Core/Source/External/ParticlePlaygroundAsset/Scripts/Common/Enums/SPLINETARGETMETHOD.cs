using UnityEngine;

namespace ParticlePlayground{
	
	/// <summary>
	/// Values are implicit: SplineTime is 0 and the default, and ParticleTime is 1.
	/// </summary>
	public enum SPLINETARGETMETHOD{
		SplineTime, //Distributes particles along the spline
		ParticleTime //Particles race and might not get to the end of the spline
	}
	
}
