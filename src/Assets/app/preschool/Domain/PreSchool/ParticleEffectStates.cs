/*
 * There are only four distinct values, 0 to 3, and every other name is an alias of one of them;
 * for example, STARRING equals Accept, which is 2.
 */
namespace Dramevio.PreSchool{
	public enum ParticleEffectStates{
		None,
		Unknown,
		Accept,
		Reject,
		Deny = Reject,
		Success = Accept,
		Fail = Reject,
		success = Accept,
		fail = Reject,
		STARRING = Accept,
		STARRING_FAIL = Reject,
		IN_PROGRESS = Unknown,
		IN_PROGRESS_FAIL = Reject,
		SuccessfullyDone = Accept,
		UnSuccessfullyDone = Reject,
	}
}
