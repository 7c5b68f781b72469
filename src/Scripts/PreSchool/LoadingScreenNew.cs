/*
 * DestroyAfterTime destroys its own object waitTime seconds after Start. LoadingScreenNew shows a
 * loading picture with a progress bar that only moves forward: Progress raises a target value,
 * Update fills toward it, and Hide snaps the bar to 100% and deactivates the screen after one
 * frame unless it is shown again. Show blocks the hardware back button until Hide releases it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DestroyAfterTime : MonoBehaviour
{
    public float waitTime;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(waitTime);
        Destroy(gameObject);
    }
}
public class LoadingScreenNew : MonoBehaviour
{
    [SerializeField] private Image _progressBar;
    [SerializeField] private Image _mainImage;
    [SerializeField] private Text _percentsText;
    private float _fillTo;

    /// <summary>
    /// The setter ignores lower values, so the bar never moves back: setting 0.6 and then 0.4
    /// leaves 0.6. After ShowIfNecessary, the first set also shows the screen.
    /// </summary>
    public float Progress
    {
        get { return _fillTo; }
        set
        {
            if (!_showed && _showIfNecessary)
                Show();
            if (_fillTo < value)
                _fillTo = value;
        }
    }
    public static int NextPictureIndex;
    private bool _showIfNecessary;
    private bool _showed;

    private const int SPRITE_COUNT = 5;
    private const string LOADING_SCREEN_PICTURE_PREFIX = "LoadingScreenPictures/loading_picture_";

    public void Show(string infoText = null)
    {
        if (!_showed)
        {
            _showed = true;

            UnitySingleton<App>.Instance.WindowManager.SetHardwareBackBlocked(true);

            // Uses the picture chosen during the previous Show, then picks an index from 0 to 4
            // for the next load, which OverloadSpriteHelper can display in advance.
            _mainImage.sprite = LoadProgressScreenPicture(NextPictureIndex);
            NextPictureIndex = Random.Range(0, SPRITE_COUNT);
            gameObject.SetActive(true);

            _fillTo = 0;
            _progressBar.fillAmount = 0;
            _percentsText.text = ((int)(_progressBar.fillAmount * 100)).ToString() + "%";
        }
    }

    public static Sprite LoadProgressScreenPicture(int index)
    {
        return Resources.Load<Sprite>(LOADING_SCREEN_PICTURE_PREFIX + index);
    }

    public void ShowIfNecessary()
    {
        _showIfNecessary = true;
    }

    public void Hide()
    {
        // The back button is only unblocked if Show had blocked it.
        if (_showed)
            UnitySingleton<App>.Instance.WindowManager.SetHardwareBackBlocked(false);

        _showed = false;
        _showIfNecessary = false;
        StartCoroutine(DoHide());
    }
    private IEnumerator DoHide()
    {
        _fillTo = 1.0f;
        _progressBar.fillAmount = 1.0f;
        _percentsText.text = "100%";
        yield return null; //just one frame for UI update
        // If Show runs during the one-frame wait, _showed is true again and the screen stays
        // active.
        if (!_showed)
            gameObject.SetActive(false);
    }

    void Update()
    {
        if ((_progressBar.fillAmount < _fillTo))
        {
            // Fills at one unit per second, so going from 0 to 1 takes about a second; the final
            // step may pass _fillTo slightly.
            _progressBar.fillAmount += Time.deltaTime;
            _percentsText.text = ((int)(_progressBar.fillAmount * 100)).ToString() + "%";
        }
    }
}
