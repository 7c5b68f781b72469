/*
 * One day cell in the dashboard week strip: it stores the date it stands for, shows a localized
 * short weekday name and the day number, and restyles itself when the filter calls SetGraphic.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Dramevio.PreSchool;

public class DashboardTimeFilterDay : MonoBehaviour
{
    public DateTime DateTime 
    {
        get
        {
            return _dateTime;
        }
        set
        {
            _dateTime = value;
        }
    }

    public void SetDayNumber(int number, string titleKey)
    {
        _title.SetLocalizationId("talkingPetsUI", titleKey);
        _number.text = number.ToString();
    }

    /// <summary>
    /// Visual parts change only when _background is assigned, but the Button's interactable flag is
    /// set either way, so a cell without a background still gets enabled or disabled. textScale is
    /// applied equally to all three axes of the number.
    /// </summary>
    public void SetGraphic(float textScale, Color textColor, bool interactable, Sprite newBack, Sprite dot, Color checkColor, bool dotEnable = false, bool checkEnable = false)
    {
        if (_background != null)
        {
            _dot.gameObject.SetActive(dotEnable);
            _dot.sprite = dot;
            _check.gameObject.SetActive(checkEnable);
            _check.color = checkColor;
            _number.gameObject.transform.localScale = new Vector3(textScale, textScale, textScale);
            _number.color = textColor;
            _background.sprite = newBack;
        }

        var mButton = GetComponent<Button>();
        if (mButton)
        {
            mButton.interactable = interactable;
        }
    }

    /// <summary>
    /// Фон кнопки.
    /// </summary>
    [SerializeField]
    private Image _background;

    /// <summary>
    /// Точка над числом.
    /// </summary>
    [SerializeField]
    private Image _dot;

    /// <summary>
    /// Галочка над числом.
    /// </summary>
    [SerializeField]
    private Image _check;

    /// <summary>
    /// Текст дня недели.
    /// </summary>
    [SerializeField]
    private LocalizedText _title;

    /// <summary>
    /// Текст даты.
    /// </summary>
    [SerializeField]
    private Text _number;

    private DateTime _dateTime;
}
