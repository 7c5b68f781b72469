/*
 * Copies the picture chosen for the next loading screen into the assigned image.
 */
using UnityEngine;
using UnityEngine.UI;

public class OverloadSpriteHelper : MonoBehaviour
{
    [SerializeField] private Image _mainPicture;

    public void SetSprite()
    {
        _mainPicture.sprite = LoadingScreenNew.LoadProgressScreenPicture(LoadingScreenNew.NextPictureIndex);
    }
}
