/*
 * Eight source kinds, from State at 0 to Spline at 7.
 */
using UnityEngine;

namespace ParticlePlayground{
	
	public enum SOURCEC{
		State			=0,
		Transform		=1,
		WorldObject		=2,
		SkinnedWorldObject =3,
		Script			=4,
		Paint			=5,
		Projection		=6,
		Spline			= 7
	}
	
}
