namespace Dramevio.PreSchool{
	public enum ParticleEffectStates{
		None,
		Unknown,
		Accept,
		Reject,
	}
}
