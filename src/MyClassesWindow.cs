/*
 * Rebuilds the list of the user's study classes each time the window is enabled. Old rows under
 * the container are destroyed except the template, and the template is cloned once per class,
 * labelled with the class name and shifted down by _verticalOffset per row. A coroutine then sizes
 * the container to fit and resets its position, while scrolling stays disabled until it finishes.
 */
using System.Collections;
using System.Collections.Generic;
using Dramevio.Core;
using Dramevio.PreSchool.UI;
using UnityEngine;
using UnityEngine.UI;

public class MyClassesWindow : AnimatedWindow
{
    [SerializeField]
    private RectTransform _classesContainer;
    [SerializeField]
    private ScrollRect _scrollRect;
    [SerializeField]
    private GameObject _classGO;
    [SerializeField]
    private float _verticalOffset = 200f;


    private void OnEnable()
    {
        Init();
    }

    public void OnAddClassButton()
    {
        UserInformationDialogue.ShowClassInfoDialog();
    }

    public void Init()
    {
        AppSettings.UserProfileSettings profile = AppSettings.Instance.UserProfile;

        // The template _classGO sits inside the container and must survive. Destroy is deferred to
        // the end of the frame, so old rows still exist during this method.
        foreach (Transform row in _classesContainer)
            if (row.gameObject != _classGO)
                Destroy(row.gameObject);
        _scrollRect.inertia = false;
        _scrollRect.enabled = false;

        int index = 0;
        
        foreach (AppSettings.UserProfileSettings.StudyClass studyClass in profile.Classes)
        {
            GameObject obj = Instantiate(_classGO);
            Text classText = obj.GetComponentInChildren<Text>();
            classText.text = studyClass.name;

            obj.transform.SetParent(_classesContainer, false);
            // The offset is relative to the local position copied from the template. With an
            // offset of 200, the third class (index 2) sits 400 units lower.
            obj.transform.localPosition -= new Vector3(0.0f, _verticalOffset * index, 0.0f);

            obj.SetActive(true);
            
            index++;
        }

        // The height is rows × offset, so three classes give 600.
        StartCoroutine(SetNormalPosition(index * _verticalOffset));
    }

    private IEnumerator SetNormalPosition(float height)
    {
        _classesContainer.sizeDelta = new Vector2(_classesContainer.sizeDelta.x, height);

        // Two frames pass before the position reset and two more before scrolling is re-enabled.
        yield return null;

        yield return null;

        _classesContainer.anchoredPosition = new Vector2(0.0f, 0.0f);

        yield return null;

        yield return null;

        _scrollRect.inertia = true;
        _scrollRect.enabled = true;
    }
}
