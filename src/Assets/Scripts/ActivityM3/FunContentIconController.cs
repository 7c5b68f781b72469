/*
 * Lesson icon variant that exposes a star fly target and lets callers swap its thumbnail sprite.
 */
using UnityEngine;

public class FunContentIconController : LessonIconController {

    [SerializeField] private SpriteRenderer _thumbnailPlaceholder;
    [SerializeField] private Transform _starFlyTarget;

    public Transform StarFlyTarget
    {
        get
        {
            return _starFlyTarget;
        }
    }

    public void SetRewardIcon(Sprite sprite)
    {
        // The placeholder is optional; without one, the given sprite is ignored.
        if (_thumbnailPlaceholder != null)
        {
            _thumbnailPlaceholder.sprite = sprite;
        }
    }
}
