/*
 * Base snail component holding an animator and tap target, with a helper that plays named sounds.
 */
using UnityEngine;

public class BaseSnail : MonoBehaviour
{
    [SerializeField] protected Animator _animator;
    [SerializeField] private Tappable _tappable;

    public Tappable Tappable { get { return _tappable; } }

    protected void PlaySound(string sound)
    {
        App.Instance.SoundPlayer.PlaySound(sound);
    }
}
