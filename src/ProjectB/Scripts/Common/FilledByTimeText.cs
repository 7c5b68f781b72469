/*
 * Shows one string twice, as a basic and a colored Text, and narrows a mask over the basic copy
 * over time. SetText must come first, because it disables the colored copy. AnimateFill then calls
 * UpdateSize to fit the mask to the text and moves the basic Text inside the mask. Finally it
 * shrinks the mask width to zero by a given time.
 */
using System.Collections;
using System.Collections.Generic;
using Dramevio.PreSchool;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FilledByTimeText : MonoBehaviour
{
    [SerializeField]
    private Text _basicText;
    [SerializeField]
    private Text _coloredText;
    [SerializeField]
    private RectTransform _maskTransform;
    [SerializeField]
    private float _fillTime;
    [SerializeField]
    private Button _playButton;
    [SerializeField]
    private GameObject _subtitlesParent;

    public Vector3 WordEndWorldPosition
    {
        get
        {
            // The mask is projected through the UI camera to screen space, then back into world
            // space through the main camera, giving a point usable in the game scene.
            var maskTransformUiPos = LocalUIObjects.Instance.UICamera.WorldToScreenPoint(_maskTransform.transform.position);
            var result = Camera.main.ScreenToWorldPoint(maskTransformUiPos);
            return result;
        }
    }

    public Button.ButtonClickedEvent OnPlayButtonClick
    {
        get { return _playButton.onClick; }
    }

    public void HidePlayButton()
    {
        _playButton.gameObject.SetActive(false);
    }

    public void ShowSubtitles()
    {
        _subtitlesParent.SetActive(true);
    }

    /// <summary>
    /// fillEndTime is an absolute Time.time value, not a duration; if it has already passed, the
    /// loop is skipped and the width snaps to zero.
    /// </summary>
    public IEnumerator AnimateFill(float fillEndTime)
    {
        yield return new WaitForEndOfFrame();
        UpdateSize();
        var startWidth = _maskTransform.sizeDelta.x;

        var newSize = new Vector2(_maskTransform.sizeDelta.x, _maskTransform.sizeDelta.y);
        var startTime = Time.time;
        while (Time.time < fillEndTime)
        {
            // Example: startTime 2, fillEndTime 4, at time 3 the fraction is 0.5, so the width is
            // half of startWidth.
            var newWidth = Mathf.Lerp(startWidth, 0, (Time.time - startTime) / (fillEndTime - startTime));
            newSize.x = newWidth;
            _maskTransform.sizeDelta = newSize;
            yield return new WaitForEndOfFrame();
        }
        // Sets the width exactly to zero, since the last loop frame usually stops short of it.
        newSize.x = 0;
        _maskTransform.sizeDelta = newSize;
    }

    public void SetText(string text)
    {
        _basicText.text = text;
        _coloredText.text = text;
        _coloredText.enabled = false;
    }

    private void UpdateSize()
    {
        //Вернуть мой Text в closed
        _coloredText.enabled = true;
        // The basic Text is first placed under the colored Text, so its size is read there before
        // it is moved into the mask.
        _basicText.rectTransform.SetParent(_coloredText.transform);
        //Обновить размер mask
        var newMaskSize = _maskTransform.sizeDelta;
        newMaskSize.x = _basicText.rectTransform.sizeDelta.x;
        _maskTransform.sizeDelta = newMaskSize;
        //Обновить субстраквт mask
        var newMaskPosition = _maskTransform.anchoredPosition;
        newMaskPosition.x = _maskTransform.sizeDelta.x / 2;
        _maskTransform.anchoredPosition = newMaskPosition;
        //Установить Text в mask
        _basicText.rectTransform.SetParent(_maskTransform);
        _basicText.rectTransform.anchoredPosition = new Vector2(0, _basicText.rectTransform.anchoredPosition.y);
    }
}
