/*
 * Wraps one dancing animal's assets and animators for the dance scene. It exposes the dance music,
 * the button's transform and animator, and the single tappable the scene waits on. Welcome,
 * PlayFinalTap and PlayFinalAnimalAnimation are coroutines that fire an animator trigger and wait
 * on a flag through SetTriggerAndWait. PlayAnimalSimpleAnimation steps through the configured
 * animation keys in order, using an index that Awake and Restart reset to zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DancingAnimal : MonoBehaviour
{
    [SerializeField]
    AudioClip _musicForDance = null;
    [SerializeField]
    List<string> _simpleAnimationsKeys = null;
    [SerializeField]
    string _finalAnimationKey = null;

    [SerializeField]
    Animator _animalAnimator = null;
    [SerializeField]
    Tappable _buttonTappable = null;
    [SerializeField]
    Transform _buttonTransform = null;
    [SerializeField]
    Animator _buttonAnimator = null;

    const string TAP_KEY = "tap";
    const string FINAL_TAP_KEY = "combo_dance";

    const string ANIMAL_WELCOME_KEY = "wellcome";
    const string ANIMAL_WELCOME_WAIT_BOOL = "wait_wellcome";
    const string ANIMAL_HANDS_UP_WAIT_BOOL = "wait_hands_up";

    /// <summary>
    /// Index of the next key in _simpleAnimationsKeys; only PlayAnimalSimpleAnimation advances it.
    /// </summary>
    int _simpleAnimationNumber;

    public AudioClip MusicForDance { get { return _musicForDance; } }
    public string FinalAnimationKey { get { return _finalAnimationKey; } }
    public Animator AnimalAnimator { get { return _animalAnimator; } }
    public Animator ButtonAnimator { get { return _buttonAnimator; } }
    public Transform ButtonTransform { get { return _buttonTransform; } }
    public int NumberOfAnimations { get { return _simpleAnimationsKeys.Count; } }

    void Awake()
    {
        _simpleAnimationNumber = 0;
    }

    public IEnumerator Welcome()
    {
        yield return _animalAnimator.SetTriggerAndWait(ANIMAL_WELCOME_KEY, ANIMAL_WELCOME_WAIT_BOOL);
    }

    /// <summary>
    /// The scene waits on this one-element set to detect a tap on the button.
    /// </summary>
    public IEnumerable<Tappable> GetTappables()
    {
        return new[] { _buttonTappable };
    }

    public IEnumerator PlayFinalTap()
    {
        yield return _animalAnimator.SetTriggerAndWait(FINAL_TAP_KEY, ANIMAL_HANDS_UP_WAIT_BOOL);
    }

    /// <summary>
    /// Fires the next simple animation trigger plus the tap trigger and moves the index on; there
    /// is no wrap-around, so between resets it can be called at most NumberOfAnimations times
    /// before indexing throws. The scene calls it once per ordinary successful round, which is 14
    /// times with 15 rounds.
    /// </summary>
    public void PlayAnimalSimpleAnimation()
    {
        _animalAnimator.SetTrigger(_simpleAnimationsKeys[_simpleAnimationNumber]);
        _animalAnimator.SetTrigger(TAP_KEY);

        _simpleAnimationNumber++;
    }

    public IEnumerator PlayFinalAnimalAnimation()
    {
        yield return _animalAnimator.SetTriggerAndWait(_finalAnimationKey, "wait_final");
    }

    public void Restart()
    {
        _simpleAnimationNumber = 0;
    }
}
