using UnityEngine;

namespace Dramevio.PreSchool {
	public class ObjectOptions : MonoBehaviour {
		[Header("Animator options")]
		[SerializeField]
		Animator _animator;
		[SerializeField]
		bool _alwaysPlayAnimation;
		[SerializeField]
		float _winAnimationTime = 2.0f;
		[SerializeField]
		bool _isUnivarsalAnimation = true;



		public Animator AnimatorComponent {
			get { return _animator; }
			set { _animator = value; }
		}

		public float WinAnimationTime {
			get { return _winAnimationTime; }
		}

		public bool IsUniversalAnimation {
			get { return _isUnivarsalAnimation; }
		}

		public bool AlwaysPlayAnimation {
			get { return _alwaysPlayAnimation; }
		}
	}
}
