// Stand-in for UnityEngine.AnimatorStateInfo (Unity engine): the state an Animator stand-in was told to play; its clips
// end at once (length 0, normalizedTime 1).
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		private readonly int _shortNameHash;
		private readonly int _fullPathHash;
		private readonly float _speed;
		private readonly bool _set;

		internal AnimatorStateInfo(int shortNameHash, int fullPathHash, float speed)
		{
			_shortNameHash = shortNameHash;
			_fullPathHash = fullPathHash;
			_speed = speed;
			_set = true;
		}

		public int shortNameHash { get { return _shortNameHash; } }
		public int fullPathHash { get { return _fullPathHash; } }
		public int nameHash { get { return _fullPathHash; } }
		public int tagHash { get { return 0; } }
		public float normalizedTime { get { return _set ? 1f : 0f; } }
		public float length { get { return 0f; } }
		public float speed { get { return _set ? _speed : 1f; } }
		public float speedMultiplier { get { return 1f; } }
		public bool loop { get { return false; } }

		public bool IsName(string name)
		{
			int hash = Animator.StringToHash(name);
			return _set && (hash == _shortNameHash || hash == _fullPathHash);
		}

		public bool IsTag(string tag) { return false; }
	}
}
