/*
 * Puts a picture object on the card. It hides the previous picture and moves the new one under
 * _dummy at its origin, turned 180 degrees around Y. It then scales the picture so its sprite is
 * 3.8 units high, and shrinks it further if the sprite is then wider than 3.6.
 */
using Dramevio.Core;
using Dramevio.Utils.Collection;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class TeslaCard : MonoBehaviour
    {
        [SerializeField]
        private Transform _dummy;

        private GameObject _currentGameObject;

        private readonly Vector2 maxSpriteSize = new Vector2(3.6f, 3.8f);

        public void ApplyObject(GameObject cardPictureGameObject)
        {
            // The previous picture is only turned off; it stays under _dummy.
            if (_currentGameObject)
            {
                _currentGameObject.SetActive(false);
            }

            Transform t = cardPictureGameObject.transform;
            t.parent = _dummy;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.Rotate(new Vector3(0, 1), 180f);

            // Renderer bounds are in world space and are read after reparenting, so the scale of
            // _dummy counts in the size.
            var sprite = cardPictureGameObject.GetComponentInChildren<SpriteRenderer>(true);
            var spriteBounds = sprite.bounds;
            var width = spriteBounds.size.x;
            var height = spriteBounds.size.y;

            // For example, a sprite 2 wide and 1.9 high is scaled by 2, to 4 by 3.8. The second
            // check then scales it by 0.9, to 3.6 by 3.42.
            if (height != maxSpriteSize.y)
            {
                var ratio = maxSpriteSize.y / spriteBounds.size.y;
                var scale = cardPictureGameObject.transform.localScale;
                scale *= ratio;
                spriteBounds.size = spriteBounds.size * ratio;
                width = spriteBounds.size.x;
                cardPictureGameObject.transform.localScale = scale;
            }

            if (width > maxSpriteSize.x)
            {
                // Uses the width already corrected at the first step, so the two ratios multiply.
                float ratio = maxSpriteSize.x / spriteBounds.size.x;
                var scale = cardPictureGameObject.transform.localScale;
                scale *= ratio;
                cardPictureGameObject.transform.localScale = scale;
            }

            cardPictureGameObject.SetActive(true);
            _currentGameObject = cardPictureGameObject;
        }
    }
}
