/*
 * Drives a panda's Animator in the feeding game. Public methods set triggers or the mouth bool for
 * welcoming, hunger, following food, refusing and eating with an emotion, and matching Play*Sound
 * methods play clips looked up in _soundsDict. While IK is active, Update fades animator layer 1
 * by the distance between the mouth and the dragged food, and OnAnimatorIK aims the look-at at the
 * point where a camera ray toward _target meets panda_plane. CloseMouth ends the open-mouth state
 * and reports whether the food landed within nearClip of the mouth. IsUnlockingForEat checks
 * whether the current base-layer state is one that accepts the next food.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dramevio.Core;

public class PandaController:MonoBehaviour
{
    /// <summary>
    /// These five values are passed to SetLookAtWeight in this order: overall, body, head, eyes,
    /// clamp.
    /// </summary>
    [Range(0f, 1f)]
    [SerializeField] float _lookAtWeight = 1f;
    [Range(0f, 1f)]
    [SerializeField] float _bodyWeight = .3f;
    [Range(0f, 1f)]
    [SerializeField] float _headWeight = .6f;
    [Range(0f, 1f)]
    [SerializeField] float _eyesWeight = 1f;
    [Range(0f, 1f)]
    [SerializeField] float _clampWeight = .5f;

    /// <summary>
    /// nearClip and farClip bound the distance band for the IK fade in GetWeight. nearClip is also
    /// the hit radius in IsNear.
    /// </summary>
    [SerializeField] float nearClip = .5f;
    [SerializeField] float farClip = 1f;


    Animator _avatar;

    [SerializeField] bool _ikActive = false;
    /// <summary>
    /// Look-at target. When it is null, OnAnimatorIK still sets the weights but no look-at
    /// position.
    /// </summary>
    [SerializeField] Transform _target = null;
    /// <summary>
    /// TtargetFoodCenter reads DrugTargetCenter from this object, so GetWeight and IsNear both need
    /// it assigned.
    /// </summary>
    [SerializeField] Following _targetFoodHolder = null;

    //Усть панды
    [SerializeField] Transform _mouth;
    //Усть панды для истинтного подсчёта пищи, попавшей на усть панды для дальнейшего подсчёта очков
    [SerializeField] Transform _trueMouth; 
    //Точка появления частиц при кормлении
    [SerializeField] Transform _mouthForParticle;

    public Action<PickedFood> OnEat { get; set; }

    const float SHORT_WAIT = 0f;
    /// <summary>
    /// Delay in seconds before Eat and Decline set their triggers.
    /// </summary>
    const float CLOSING_TIME = .3f;
    const string COLLIDER_LAYER_NAME = "feeding_plane";
    const string PANDA_COLLIDER_LAYER_NAME = "panda_plane";

    //Названия анимаций и триггеров для них
    const string OPEN_MOUTH = "open";
    const string EAT2 = "eat2";
    const string EAT3 = "eat3";
    const string EATING = "eating";
    const string STRONG_LIKE = "stronglyLikes";
    const string LIKE = "likes2";
    const string STRONG_DISLIKE = "stronglyDislikes";
    const string DISLIKE = "dislikes";
    const string DECLINE = "refuses";
    const string WELCOME = "welcomes";
    const string HUNGRY = "hungry";
    const string FOLLOW_MEAL = "followsMeal";
    const string FOLLOW_LIKE_MEAL = "mouthOpen";
    const string SAY_FAREWELL = "saysFarewell";
    const string ANIMATOR_BASE_LAYER = "Base";
    const string FOOD_PARTICLES_NAME = "prt_food_mouth_splash";

    //Названия анимаций необходимых для того, чтобы определить готова ли пнада к тому, чтобы ей подали ткдующую еду
    List<int> _readyForEatStates = null;
    /// <summary>
    /// State names on the Base layer. IsUnlockingForEat hashes each one as "Base.&lt;name&gt;", so
    /// every entry must match an Animator state name exactly, including case.
    /// </summary>
    List<string> _readyForEatStatesNames = new List<string>
    {
        "dislike_idle",
        "idle",
        "Eat2",
        "Eat3",
        "eating",
        "welcomes"
    };
    /// <summary>
    /// EatWithEmotion picks one of these three triggers at random.
    /// </summary>
    List<string> _eatingKeys = new List<string>()
    {
        EAT2,
        EAT3,
        EATING
    };

    /// <summary>
    /// The three eating keys share one clip. Each Play*Sound method indexes this dictionary
    /// directly, so a missing key would throw KeyNotFoundException.
    /// </summary>
    Dictionary<string,string> _soundsDict = new Dictionary<string, string>
    {
        { EAT2, "sfx/panda_eat" },
        { EAT3, "sfx/panda_eat" },
        { EATING, "sfx/panda_eat" },
        { STRONG_LIKE, "sfx/panda_strongly_likes" },
        { LIKE, "sfx/panda_likes" },
        { DISLIKE, "sfx/panda_dislike" },
        { STRONG_DISLIKE, "sfx/panda_strongly_dislike" },
        { DECLINE, "sfx/panda_refuse"},
        { FOLLOW_MEAL, "sfx/panda_follow_meals" },
        { FOLLOW_LIKE_MEAL, "sfx/panda_fun" },
        { WELCOME, "sfx/panda_want_to_eat" },
        { HUNGRY, "sfx/panda_hungry" },
        { SAY_FAREWELL, "sfx/panda_says_farewell"}
    };

    Vector3 TtargetFoodCenter
    {
        get
        {
            return _targetFoodHolder.DrugTargetCenter;
        }
    }

    public Gradient CurrentGradient { get; set; }
    public Animator Avatar { get { return _avatar; } }

    public bool IsUnlockingForEat
    {
        get
        {
            // The hash list is built on the first read, and again if it is empty, using
            // Animator.StringToHash("Base." + name). _avatar must already be set by Start.
            if (_readyForEatStates == null || _readyForEatStates.Count == 0)
            {
                print("_emotionsStates list was created");
                int index = 0;
                _readyForEatStates = new List<int>();
                foreach(var state in _readyForEatStatesNames)
                {
                    _readyForEatStates.Add(Animator.StringToHash(ANIMATOR_BASE_LAYER + "." + _readyForEatStatesNames[index++]));
                }
            }
            // Only layer 0 is checked. During a transition the current state info still describes
            // the source state.
            return _readyForEatStates.Contains(_avatar.GetCurrentAnimatorStateInfo(0).fullPathHash);
        }
    }

    void Start()
    {
        _avatar = GetComponent<Animator>();

        //Создаются сразу для того, чтобы не возникало лагов 
        App.Instance.ParticlesManager.SpawnParticles(FOOD_PARTICLES_NAME, new Vector3(100, 100, 100), Vector3.zero);
    }

    void Update()
    {
        // Layer 1's weight follows GetWeight every frame only while IK is on. Turning IK off
        // leaves the last weight in place.
        if(_ikActive)
        {
            float w = GetWeight();

            _avatar.SetLayerWeight(1, w);
        }
    }

    /// <summary>
    /// Used by animation for spawn particle setup
    /// </summary>
    /// <param name="particleKey"></param>
    public void SpawnParticles(string particleKey = "")
    {
        // An empty key uses the base particle name; otherwise "_" and the key are appended, so key
        // "k" requests prt_food_mouth_splash_k.
        var particles = App.Instance.ParticlesManager.SpawnParticles(String.IsNullOrEmpty(particleKey) ? FOOD_PARTICLES_NAME : FOOD_PARTICLES_NAME +"_"+ particleKey, _mouthForParticle.position, Vector3.zero);

        var particleSystem = particles.GetComponent<ParticleSystem>();
        // main is a module handle, so setting startColor on this local copy changes the particle
        // system itself. RandomColor mode gives each particle a random colour from
        // CurrentGradient, which callers must set before this runs.
        var main = particleSystem.main;
        var gradient = new ParticleSystem.MinMaxGradient(CurrentGradient) { mode = ParticleSystemGradientMode.RandomColor };
        main.startColor = gradient;
    }
    public void OpenMouth()
    {
        //Пнда открывает рот для кормления 
        _avatar.SetBool(OPEN_MOUTH, true);
    }
    public bool CloseMouth()
    {
        //Выполняется после завершения перетаскивания фигуки еды
        _avatar.SetBool(OPEN_MOUTH, false);
        // After clearing the bool, the result reports whether the dropped food ended up near the
        // mouth.
        return IsNear();
    }
    public void PlayWelcomeSound()
    {
        App.Instance.SoundPlayer.PlaySound(_soundsDict[WELCOME]);
    }
    public void Welcome()
    {
        _avatar.SetTrigger(WELCOME);

    }
    public void PlayHungrySound()
    {
        App.Instance.SoundPlayer.PlaySound(_soundsDict[HUNGRY]);
    }
    public void Hungry()
    {
        _avatar.SetTrigger(HUNGRY);
    }
    void PlayFarewellSound()
    {
        App.Instance.SoundPlayer.PlaySound(_soundsDict[SAY_FAREWELL]);
    }
    public void SayFarewell(Dictionary<string, object> finishParams)
    {
        _avatar.SetTrigger(SAY_FAREWELL);
    }



    public void PlayFollowSound()
    {
        App.Instance.SoundPlayer.PlaySound(_soundsDict[FOLLOW_MEAL]);
    }
    public void FollowMeal()
    {
        _avatar.SetTrigger(FOLLOW_MEAL);
    }

    public void PlayFllowLikeSound()
    {
        App.Instance.SoundPlayer.PlaySound(_soundsDict[FOLLOW_LIKE_MEAL]);
    }
    public void FollowLikeMeal()
    {
        _avatar.SetTrigger(FOLLOW_LIKE_MEAL);
    }

    public void PlayDeclineSound()
    {
        App.Instance.SoundPlayer.PlaySound(_soundsDict[DECLINE]);
    }
    public void Decline()
    {
        // The trigger fires CLOSING_TIME (0.3 s) later through Wait. If the object is disabled or
        // destroyed before then, the coroutine stops and the trigger is never set.
        StartCoroutine(Wait(CLOSING_TIME,
            () => 
            {
                _avatar.SetTrigger(DECLINE);
            }));
    }

    public void PlayEatSound()
    {
        App.Instance.SoundPlayer.PlaySound(_soundsDict[EAT2]);
    }
    public void Eat()
    {
        // Uses the same 0.3 s delay as Decline, always with the eat2 trigger and no emotion.
        StartCoroutine(Wait(CLOSING_TIME,
            () =>
            {
                _avatar.SetTrigger(EAT2);
            }));
    }

    #region EAT with Emotions

    public void PlayLikeSound()
    {
        App.Instance.SoundPlayer.PlaySound(_soundsDict[LIKE]);
    }
    public void EatLike()
    {
        EatWithEmotion(LIKE);
    }

    public void PlayStrongLikeSound()
    {
        App.Instance.SoundPlayer.PlaySound(_soundsDict[STRONG_LIKE]);
    }
    public void EatStrongLike()
    {
        EatWithEmotion(STRONG_LIKE);
    }

    public void PlayDislikeSound()
    {
        App.Instance.SoundPlayer.PlaySound(_soundsDict[DISLIKE]);
    }
    public void EatDislike()
    {
        EatWithEmotion(DISLIKE);
    }

    public void PlayStrongDislikeSound()
    {
        App.Instance.SoundPlayer.PlaySound(_soundsDict[STRONG_DISLIKE]);
    }
    public void EatStrongDislike()
    {
        EatWithEmotion(STRONG_DISLIKE);
    }

    void ResetEmotionsTriggers()
    {
        _avatar.ResetTrigger(LIKE);
        _avatar.ResetTrigger(STRONG_LIKE);
        _avatar.ResetTrigger(DISLIKE);
        _avatar.ResetTrigger(STRONG_DISLIKE);
    }

    #endregion
    void Exit()
    {
        (Scene.Instance as FeeadingMiniGameScene).ExitFeedingGame();
    }


    //Начинает анимацию поедания в случайном случае, после чего включаем триггер эмоции
    void EatWithEmotion(string emotion)
    {
        // The int overload of Range excludes its upper bound, so rand is 0, 1 or 2.
        int rand = UnityEngine.Random.Range(0, _eatingKeys.Count);
        string eatingKey = _eatingKeys[rand];
        _avatar.SetTrigger(eatingKey);
        // Emotion triggers still pending from earlier calls are cleared, so only the new emotion
        // stays set alongside the eating trigger.
        ResetEmotionsTriggers();
        _avatar.SetTrigger(emotion);
    }
    void OnAnimatorIK(int layerIndex)
    {
        if(_avatar)
        {
            if(_ikActive)
            {
                _avatar.SetLookAtWeight(_lookAtWeight, _bodyWeight, _headWeight, _eyesWeight, _clampWeight);
                if(_target != null)
                {
                    _avatar.SetLookAtPosition(CalculatelookAtPosition());
                }
            }
            else
            {
                // With IK off the look-at weight is forced to 0, so the head follows its animation
                // only.
                _avatar.SetLookAtWeight(0);
            }
        }
    }
    Vector3 CalculatelookAtPosition()
    {
        RaycastHit hit;
        // Casts a ray from the camera toward the target and uses the point where it meets
        // panda_plane. A miss returns Vector3.zero, which aims the look at the world origin.
        Vector3 dir = _target.position - Camera.main.transform.position;
        if (Physics.Raycast(Camera.main.transform.position, dir, out hit, Mathf.Infinity, LayerMask.GetMask(PANDA_COLLIDER_LAYER_NAME)))
        {
            return hit.point;
        }
        return Vector3.zero;
    }
    float GetWeight()
    {
        float dist;
        // The mouth's x and y are paired with the food's own z, so only the offset in x and y
        // counts. With nearClip 0.5 and farClip 1, a distance of 0.75 gives 1 - 0.25/0.5 = 0.5, up
        // to 0.5 gives 1, and beyond 1 gives 0.
        dist = Vector3.Distance(new Vector3( _mouth.position.x,_mouth.position.y,TtargetFoodCenter.z), TtargetFoodCenter);

        float w = 1;

        if (dist > farClip)
        {
            w = 0;
        }
        else
        {
            if (dist > nearClip)
            {
                w = 1 - (dist - nearClip) / (farClip - nearClip);
            }
        }
        return w;
    }
    bool IsNear()
    {
        RaycastHit hit;
        Vector3 dir = _trueMouth.position - Camera.main.transform.position;
        bool haveFoodOnMouth = false;
        // Casts a camera ray through _trueMouth onto feeding_plane. Vector2.Distance drops z from
        // both points, so only x and y are compared against nearClip, and a miss returns false.
        if (Physics.Raycast(Camera.main.transform.position, dir, out hit, Mathf.Infinity, LayerMask.GetMask(COLLIDER_LAYER_NAME)))
        {
             haveFoodOnMouth = Vector2.Distance(hit.point, TtargetFoodCenter) <= nearClip;
        }
        return haveFoodOnMouth;
    }
    IEnumerator Wait(float seconds, Action onFire)
    {
        yield return new WaitForSeconds(seconds);

        // A null onFire is allowed; the wait then just ends.
        onFire?.Invoke();

    }
    private void OnDrawGizmos()
    {
        // Draws the look-at point in yellow, plus a cyan point and line from the projected mouth
        // to the food, the same geometry IsNear uses. It needs Camera.main and _trueMouth even in
        // edit mode.
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(CalculatelookAtPosition(), .08f);
        Gizmos.color = Color.cyan;
        RaycastHit hit;
        Vector3 dir = _trueMouth.position - Camera.main.transform.position;
        if (Physics.Raycast(Camera.main.transform.position, dir, out hit, Mathf.Infinity, LayerMask.GetMask(COLLIDER_LAYER_NAME)))
        {
            Gizmos.DrawSphere(hit.point, .01f);
            Gizmos.DrawLine(hit.point, TtargetFoodCenter);
        }
    }
}
