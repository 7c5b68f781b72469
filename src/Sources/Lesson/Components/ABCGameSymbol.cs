/*
 * Base for the ABC game's letters and question marks: it holds the character and the Animator, and
 * declares the appearance, win, say-word and pick, release and wrong-drop reactions each subclass
 * animates.
 */
using System.Collections;
using UnityEngine;

namespace Dramevio.PreSchool
{
	public abstract class ABCGameSymbol : MonoBehaviour
	{
		[SerializeField]
		private char _symbol;
		[SerializeField]
		protected Animator _animator;
		
		protected ABCGameSymbol() {
		}

		public char CharSymbol {
			get {
				return _symbol;
			}
		}

		public abstract IEnumerator PlayAppearence(bool waitForComplete);

		public abstract IEnumerator PlayRoundWin(bool waitForComplete);

		public abstract void OnPlayerDroppedWrongLetter();

		public abstract void OnPlayerPickedLetter();

		public abstract void OnPlayerReleasedOtherLetter();

        public abstract IEnumerator PlaySayWord(bool waitForEnd);
    }

}
