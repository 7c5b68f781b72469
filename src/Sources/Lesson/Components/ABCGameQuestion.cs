/*
 * Controls the question-mark target of the ABC game. It reacts to the player's picks, releases and
 * wrong drops through Animator parameters, and faces a position by flipping the sign of its x
 * scale. It also exposes its collider centre in world space and the particle system used to
 * destroy a letter. WaitWinEmotionEnd plays a sound, polls the "win_emotion_exit" bool each frame
 * until it is set, then clears it so the next wait starts fresh.
 */
using System.Collections;
using UnityEngine;
using Dramevio.Utils;

namespace Dramevio.PreSchool
{
	public class ABCGameQuestion : ABCGameSymbol
	{
		[SerializeField]
		private ParticleSystem _destroyLetterParticles;
		[SerializeField]
		private BoxCollider _boxCollider;

		public ParticleSystem DestroyLetterParticles {
			get {
				return _destroyLetterParticles;
			}
		}

		public Vector3 Center {
			get {
				return transform.TransformPoint(_boxCollider.center);
			}
		}

		public override void OnPlayerDroppedWrongLetter()
		{
			_animator.SetTrigger("player_fail");
			_animator.SetBool("other_letter_picked", false);
		}

		public override void OnPlayerPickedLetter()
		{
			_animator.SetBool("other_letter_picked", true);
		}

		public override void OnPlayerReleasedOtherLetter()
		{
			_animator.SetBool("other_letter_picked", false);
			var scale = transform.localScale;
			// Releasing restores the default facing with a positive x scale after LookToPosition
			// may have flipped it.
			scale.x = Mathf.Abs(scale.x);
			transform.localScale = scale;
		}

		public override IEnumerator PlayRoundWin(bool waitForComplete)
		{
			// Nothing to animate; yielding once makes a waiting caller pause for one frame.
			yield return true;
		}

		public override IEnumerator PlayAppearence(bool waitForEnd)
		{
			_animator.SetTrigger("appear");
			yield return true;
		}

		public void LookToPosition(Vector3 position)
		{
			// A target to the left gives a positive x scale; a target to the right or at the same
			// x gives a negative one.
			if (position.x < transform.position.x) {
				var scale = transform.localScale;
				scale.x = Mathf.Abs(scale.x);
				transform.localScale = scale;
			} else {
				var scale = transform.localScale;
				scale.x = -Mathf.Abs(scale.x);
				transform.localScale = scale;
			}					
		}

        public IEnumerator WaitWinEmotionEnd()
        {
            App.Instance.SoundPlayer.PlaySound("sfx/abc_wrong");

			while (!_animator.GetBool("win_emotion_exit")) {
                yield return true;
            }
            _animator.SetBool("win_emotion_exit", false);
        }

        public void PlayDestroyAnimation()
        {
            _animator.SetTrigger("player_win");
        }

        public override IEnumerator PlaySayWord(bool waitForEnd)
        {
            if (!waitForEnd)
            {
                _animator.SetTrigger("say_word");
                yield break;
            }
            yield return _animator.SetTriggerAndWait("say_word", "say_word_exit");
        }
    }
}
