using UnityEngine;

using System;

using Dramevio.Core;

using Dramevio.PreSchool.ASR;

using UnityEngine.UI;



/// <summary>
/// Microphone button. It shows input volume and recording progress, swaps visuals between active
/// and processing, and turns clicks into gesture events depending on state.
/// </summary>
public class Mic : Dramevio.PreSchool.LessonWidget, Dramevio.PreSchool.ASR.IAudioRecognitionUI
{
    [SerializeField]
    private Image volumeSlider;                    // фон (для закраски, пульсации)

    [SerializeField]
    private Image progressSprite;                   // слайдер (обнулять когда насекундомер)
    
    
    // примечание : объект может быть не задан, с отключенным компонентом Image
    // тогда весь визуал см. компоненты, объектов внутри префаба

    [SerializeField]
    private GameObject stateActive;                 // какой объект выключать/включать при изменении state на/со PROCESSING!
    [SerializeField]
    private GameObject stateProcessing;             // какой объект выключать/включать при изменении state на/со PROCESSING!


    public event Action StopAndSendGesture;        // на отпускание мыша или окончание timeout записи
    public event Action StartGesture;              // на нажатие мыша. Если Start и Stop не задавать то, например, мы будем ждать нашу силу звука от записывающего устройства и останавливать запись аудио.

    public event Action<float> SkipGesture; // use only for debugging for skip to const value of mic level



    public float MicVolume
    {
        get { return volumeSlider.fillAmount; }
        // Only applied in IDLE or RECORDING. A value above the current fill jumps up at once, and
        // each call then subtracts 2 × Time.deltaTime. Called once per frame, a full bar empties
        // in about 0.5 s without louder input.
        set
        {
            if ((state==AudioRecognition.AudioRecognitionState.IDLE) || (state==AudioRecognition.AudioRecognitionState.RECORDING))
                if (volumeSlider)
                {
                    // если зашли с дюже большим темпом input.volume
                    if (value > volumeSlider.fillAmount)
                        volumeSlider.fillAmount = value;

                    volumeSlider.fillAmount -= 2.0f * Time.deltaTime;
                }
        }
    }

    public float Progress
    {
        get { return progressSprite.fillAmount; }
        // Written only in IDLE or RECORDING. Other states ignore it.
        set
        {
            if ((state==AudioRecognition.AudioRecognitionState.IDLE) || (state==AudioRecognition.AudioRecognitionState.RECORDING))
                if (progressSprite)
                    progressSprite.fillAmount = value;
        }
    }

    private AudioRecognition.AudioRecognitionState _state;
    public AudioRecognition.AudioRecognitionState state
    {
        get { return _state; }
        set
        {
            // Runs while _state still holds the old value, so resets made for an incoming
            // PROCESSING pass the IDLE/RECORDING guards.
            BeforeUpdateState(value); // удалить из переходных состояний нужный визуал и логику!
            _state = value;
            AfterUpdateState(); // добавить в переходных состояниях нужный визуал и логику!
        }
    }

    private void Awake()
    {
        // Applies visuals for the initial state, since the setter has not run for it yet.
        AfterUpdateState(); // только первый раз!
        // The "debug-skip" child of stateActive is shown only when the debug config is on.
        if (AppConfig.Instance.Debug)
            if (stateActive!=null)
            {
                var t_debugSkip = stateActive.transform.Find("debug-skip");
                if (t_debugSkip != null)
                    t_debugSkip.gameObject.SetActive(true);
            }
    }

    public void SetLocalScale(Vector3 scale)
    {
        RectTransform rectTransform = this.GetComponent<RectTransform>();
        rectTransform.localScale = scale;
    }

    private void BeforeUpdateState(AudioRecognition.AudioRecognitionState newState)
    {
        switch(newState)
        {
            case AudioRecognition.AudioRecognitionState.PROCESSING:
                MicVolume = 0.0f;   // выключаем зелёный
                Progress = 0.0f;    // выключаем прогресс
                break;
        }
    }

    private void AfterUpdateState()
    {
        switch (state)
        {
            case AudioRecognition.AudioRecognitionState.PROCESSING:
                // Either object may be left unassigned, so each one is checked before use.
                if (stateActive)
                    stateActive.SetActive(false);
                if (stateProcessing)
                    stateProcessing.SetActive(true);
                break;
            case AudioRecognition.AudioRecognitionState.IDLE:
            case AudioRecognition.AudioRecognitionState.RECORDING:
                if (stateActive)
                    stateActive.SetActive(true);
                if (stateProcessing)
                    stateProcessing.SetActive(false);
                break;
            // Other states are only logged, and the visuals stay as they were.
            default:
                Debug.Log("New state, check here");
                break;
        }
    }

    /// <summary>
    /// IDLE raises StartGesture and RECORDING raises StopAndSendGesture. Clicks in any other state
    /// are ignored.
    /// </summary>
    public void OnClick()
    {
        Debug.Log("OnClick, recognition state=" + state);
        switch (state)
        {
            case AudioRecognition.AudioRecognitionState.IDLE:
                if (StartGesture != null)
                    StartGesture();
                break;
            case AudioRecognition.AudioRecognitionState.RECORDING:
                if (StopAndSendGesture != null)
                    StopAndSendGesture();
                break;
        }
    }

    public void DEBUG_OnSkip2Click() // jumps to const volumes
    {
        if (SkipGesture != null)
            SkipGesture(2.0f);
    }
    public void DEBUG_OnSkip60Click() // jumps to const volumes
    {
        if (SkipGesture != null)
            SkipGesture(60.0f);
    }
    public void DEBUG_OnSkip100Click() // jumps to const volumes
    {
        if (SkipGesture != null)
            SkipGesture(100.0f);
    }
}
