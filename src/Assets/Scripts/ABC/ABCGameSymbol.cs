using UnityEngine;
using System.Collections;

public abstract class ABCGameSymbol : MonoBehaviour {
	[SerializeField]
	char _symbol;
	[SerializeField]
	protected Animator _animator;


	public abstract IEnumerator PlayAppearence(bool waitForComplete);
	public abstract IEnumerator PlayRoundWin(bool waitForComplete);
	public abstract void OnPlayerDroppedWrongLetter();
	public abstract void OnPlayerPickedLetter();
	public abstract void OnPlayerReleasedOtherLetter();
	public abstract IEnumerator PlaySayWord(bool waitForEnd);

	public char CharSymbol {
		get { return _symbol; }
	}
}
