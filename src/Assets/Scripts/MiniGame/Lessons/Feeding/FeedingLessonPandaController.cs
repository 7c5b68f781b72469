/*
 * Drives the panda's Animator in the feeding lesson. LessonFeedingController calls its trigger
 * methods and sets CurrentGradient before an eat reaction, and each Play...Sound method plays the
 * clip mapped to the matching key. While IK is active, Update fades animator layer 1 by how near
 * the dragged food is to the mouth in the XY plane. OnAnimatorIK aims the look-at where a camera
 * ray through the target hits the panda_plane layer. CloseMouth and IsFoodNear cast a camera ray
 * through the true mouth onto the feeding_plane layer to decide whether released food counts as
 * eaten.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.PreSchool
{
  public class FeedingLessonPandaController : MonoBehaviour
  {

    /// <summary>
    /// Assigned from this GameObject's Animator in Start; every animator call below goes through
    /// it, so Start must have run before any of them.
    /// </summary>
    private Animator _avatar;

    #region IK item

    /// <summary>
    /// Look-at weights passed to SetLookAtWeight on each IK pass while _ikActive is set.
    /// </summary>
    [Range(0, 1f), SerializeField]
    private float _lookAtWeight = 1f;
    [Range(0, 1f), SerializeField]
    private float _bodyWeight = 0.3f;
    [Range(0, 1f), SerializeField]
    private float _headWeight = 0.6f;
    [Range(0, 1f), SerializeField]
    private float _eyesWeight = 1f;
    [Range(0, 1f), SerializeField]
    private float _clampWeight = 0.5f;
    /// <summary>
    /// Switches both the layer 1 fade in Update and the look-at in OnAnimatorIK; when false, the
    /// look-at weight is forced to 0.
    /// </summary>
    [SerializeField]
    private bool _ikActive;
    /// <summary>
    /// The look-at aims along a camera ray through this transform; when it is null, weights are
    /// still applied but no look-at position is set.
    /// </summary>
    [SerializeField]
    private Transform _target;
    /// <summary>
    /// Source of the dragged food's center, read through TtargetFoodCenter.
    /// </summary>
    [SerializeField]
    private Following _targetFoodHolder;
    /// <summary>
    /// _mouth is used only for the layer-weight distance, _trueMouth for the eat raycast, and
    /// _mouthForParticle as the splash spawn point.
    /// </summary>
    [SerializeField]
    private Transform _mouth;
    [SerializeField]
    private Transform _trueMouth;
    [SerializeField]
    private Transform _mouthForParticle;

    /// <summary>
    /// Distance band shared by the layer weight and the eat check: up to nearClip gives full weight
    /// and counts as near enough to eat, and beyond farClip the weight is 0.
    /// </summary>
    [SerializeField]
    private float nearClip = 0.5f;
    [SerializeField]
    private float farClip = 1f;



    #endregion IK item  

    #region const
    private const float SHORT_WAIT = 0f;
    private const float CLOSING_TIME = 0.3f;

    private const string COLLIDER_LAYER_NAME = "feeding_plane";
    private const string PANDA_COLLIDER_LAYER_NAME = "panda_plane";
    private const string OPEN_MOUTH = "open";
    private const string EAT2 = "eat2";
    private const string EAT3 = "eat3";
    private const string EATING = "eating";
    private const string STRONG_LIKE = "stronglyLikes";

    /// <summary>
    /// EatWithEmotion picks one of these triggers at random, so successive bites vary.
    /// </summary>
    private List<string> _eatingKeys = new List<string> { EAT2, EAT3, EATING };

    private const string LIKE = "likes2";
    private const string STRONG_DISLIKE = "stronglyDislikes";
    private const string DISLIKE = "dislikes";
    private const string DECLINE = "refuses";
    private const string WELCOME = "welcomes";
    private const string HUNGRY = "hungry";
    private const string FOLLOW_MEAL = "followsMeal";
    private const string FOLLOW_LIKE_MEAL = "mouthOpen";
    private const string SAY_FAREWELL = "saysFarewell";
    private const string ANIMATOR_BASE_LAYER = "Base";

    private const string FOOD_PARTICLES_NAME = "prt_food_mouth_splash_new";
    #endregion const  

    public System.Action<PickedFood> OnEat { get; set; }

    /// <summary>
    /// Maps animator keys to sound paths, and the three eating keys share one clip. The indexer
    /// throws on a missing key, so any new Play...Sound method needs its key added here.
    /// </summary>
    private Dictionary<string, string> _soundsDict = new Dictionary<string, string> {
      {EAT2, "sfx/panda_eat" },
      {EAT3, "sfx/panda_eat" },
      {EATING, "sfx/panda_eat" },
      {STRONG_LIKE, "sfx/panda_strongly_likes" },
      {LIKE, "sfx/panda_likes" },
      {DISLIKE, "sfx/panda_dislike" },
      {STRONG_DISLIKE, "sfx/panda_strongly_dislike" },
      {DECLINE, "sfx/panda_refuse" },
      {FOLLOW_MEAL, "sfx/panda_follow_meals" },
      {FOLLOW_LIKE_MEAL, "sfx/panda_fun" },
      {WELCOME, "sfx/panda_want_to_eat" },
      {HUNGRY, "sfx/panda_hungry" },
      {SAY_FAREWELL, "sfx/panda_says_farewell" },
    };

    private Vector3 TtargetFoodCenter { get { return _targetFoodHolder.DrugTargetCenter; } }

    public Gradient CurrentGradient { get; set; }

    public Animator Avatar { get { return _avatar; } }

    /// <summary>
    /// Filled lazily by IsUnlockingForEat with the full-path hashes of _readyForEatStatesNames.
    /// </summary>
    private List<int> _readyForEatStates;

    /// <summary>
    /// Base-layer states in which the panda accepts food; each name must match an Animator state
    /// exactly, because it is hashed as "Base.&lt;name&gt;".
    /// </summary>
    private List<string> _readyForEatStatesNames = new List<string>()
    {
        "dislike_idle",
        "idle",
        "Eat2",
        "Eat3",
        "eating",
        "welcomes"
    };

    /// <summary>
    /// True when layer 0's current state is one of the listed states; LessonFeedingController
    /// requires this before food counts as eaten. The hash list is built on first use and rebuilt
    /// whenever it is empty.
    /// </summary>
    public bool IsUnlockingForEat
    {
      get
      {
        if (_readyForEatStates == null || _readyForEatStates.Count == 0)
        {
          print("_emotionsStates list was created");
          int i = 0;
          _readyForEatStates = new List<int>();
          foreach (var item in _readyForEatStatesNames)
          {
            // For example, "idle" becomes the hash of "Base.idle", which can be compared with
            // fullPathHash.
            _readyForEatStates.Add(Animator.StringToHash(ANIMATOR_BASE_LAYER + "." + _readyForEatStatesNames[i++]));
          }
        }

        // Only the current state is checked; during a transition, Unity reports the source state
        // here.
        int state = _avatar.GetCurrentAnimatorStateInfo(0).fullPathHash;
        return _readyForEatStates.Contains(state);
      }
    }

    void Start()
    {
      _avatar = GetComponent<Animator>();
      // Spawns the default splash once at (100, 100, 100) during Start, before any eat reaction
      // requests one.
      App.Instance.ParticlesManager.SpawnParticles(FOOD_PARTICLES_NAME, new Vector3(100, 100, 100), Vector3.zero);
    }

    void Update()
    {
      // GetWeight reads _targetFoodHolder and _mouth, so both must be assigned whenever IK is on.
      if (_ikActive)
      {
        float weight = GetWeight();
        _avatar.SetLayerWeight(1, weight);
      }
    }

    /// <summary>
    /// An empty key uses the base splash name, while a key such as "big" requests
    /// "prt_food_mouth_splash_new_big". The start color comes from CurrentGradient, so the
    /// controller must set the gradient from the eaten food before this runs.
    /// </summary>
    public void SpawnParticles(string particleKey = "")
    {
      var particle = App.Instance.ParticlesManager.SpawnParticles(!string.IsNullOrEmpty(particleKey) ? FOOD_PARTICLES_NAME + "_" + particleKey : FOOD_PARTICLES_NAME, _mouthForParticle.position, Vector3.zero);

      var particalMain = particle.GetComponent<ParticleSystem>().main;
      var grad = new ParticleSystem.MinMaxGradient(CurrentGradient);
      // RandomColor makes each particle take a random color from the gradient.
      grad.mode = ParticleSystemGradientMode.RandomColor;
      particalMain.startColor = grad;
    }

    public void OpenMouth()
    {
      _avatar.SetBool(OPEN_MOUTH, true);
    }

    /// <summary>
    /// Clears the open flag and reports, through IsFoodNear, whether the food was released close
    /// enough to the true mouth to be eaten.
    /// </summary>
    public bool CloseMouth()
    {
      _avatar.SetBool(OPEN_MOUTH, false);
      return IsFoodNear();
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

    private void PlayFarewellSound()
    {
      App.Instance.SoundPlayer.PlaySound(_soundsDict[SAY_FAREWELL]);
    }

    public void SayFarewell()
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

    /// <summary>
    /// The refuse trigger fires CLOSING_TIME (0.3 s) later through Wait; if this object is disabled
    /// before then, the coroutine stops and the trigger never fires.
    /// </summary>
    public void Decline()
    {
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

    /// <summary>
    /// Uses the same delayed trigger as Decline, with the eat2 key.
    /// </summary>
    public void Eat()
    {
      StartCoroutine(Wait(CLOSING_TIME,
      () =>
      {
        _avatar.SetTrigger(EAT2);
      }));
    }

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

    /// <summary>
    /// Clears pending emotion triggers, so an earlier unconsumed emotion cannot fire after the new
    /// one.
    /// </summary>
    private void ResetEmotionsTriggers()
    {
      _avatar.ResetTrigger(LIKE);
      _avatar.ResetTrigger(STRONG_LIKE);
      _avatar.ResetTrigger(DISLIKE);
      _avatar.ResetTrigger(STRONG_DISLIKE);
    }

    private void Exit()
    {
    }

    /// <summary>
    /// Sets one random eating trigger and then exactly one emotion trigger. The integer
    /// Random.Range excludes its upper bound, so the index is 0, 1 or 2.
    /// </summary>
    private void EatWithEmotion(string emotion)
    {
      int eatIndex = Random.Range(0, _eatingKeys.Count);
      string eatString = _eatingKeys[eatIndex];
      _avatar.SetTrigger(eatString);

      ResetEmotionsTriggers();
      _avatar.SetTrigger(emotion);
    }

    /// <summary>
    /// Unity calls this for IK-enabled layers after animation. While _ikActive is set it applies
    /// the serialized weights and aims at the raycast point; otherwise it zeroes the look-at.
    /// </summary>
    void OnAnimatorIK(int layerIndex)
    {
      if (_avatar)
      {
        if (_ikActive)
        {
          _avatar.SetLookAtWeight(_lookAtWeight, _bodyWeight, _headWeight, _eyesWeight, _clampWeight);

          if (_target != null)
          {
            _avatar.SetLookAtPosition(CalculatelookAtPosition());
          }
        }
        else
        {
          _avatar.SetLookAtWeight(0);
        }
      }
    }

    /// <summary>
    /// Casts from the main camera through _target with unlimited range, hitting only panda_plane
    /// colliders. Returns the hit point, or Vector3.zero when nothing is hit.
    /// </summary>
    private Vector3 CalculatelookAtPosition()
    {
      RaycastHit hit;
      Vector3 camToTarget = _target.position - Camera.main.transform.position;
      if (Physics.Raycast(Camera.main.transform.position, camToTarget, out hit, Mathf.Infinity, LayerMask.GetMask(PANDA_COLLIDER_LAYER_NAME)))
      {
        return hit.point;
      }
      return Vector3.zero;
    }

    /// <summary>
    /// Measures the XY distance from mouth to food center, because the mouth point takes the food's
    /// z. With nearClip 0.5 and farClip 1, a distance of 0.3 gives 1, 0.75 gives 1 - 0.25/0.5 =
    /// 0.5, and 1.2 gives 0.
    /// </summary>
    private float GetWeight()
    {
      float distance = Vector3.Distance(new Vector3(_mouth.position.x, _mouth.position.y, TtargetFoodCenter.z), TtargetFoodCenter);
      float weight = 1;
      if (distance > farClip)
      {
        weight = 0;
      }
      else if (distance > nearClip)
      {
        weight = 1 - (((distance) - nearClip) / (farClip - nearClip));
      }

      return weight;
    }

    /// <summary>
    /// Casts from the main camera through _trueMouth onto feeding_plane colliders and compares the
    /// hit with the food center. Vector2.Distance drops z, so only the XY offset counts. With
    /// nearClip 0.5, an offset of 0.4 returns true, and no hit returns false.
    /// </summary>
    public bool IsFoodNear()
    {
      RaycastHit hit;
      Vector3 camToTarget = _trueMouth.position - Camera.main.transform.position;
      if (Physics.Raycast(Camera.main.transform.position, camToTarget, out hit, Mathf.Infinity, LayerMask.GetMask(COLLIDER_LAYER_NAME)))
      {
        if (Vector2.Distance(hit.point, TtargetFoodCenter) <= nearClip)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Waits the given seconds, then invokes onFire if it is not null.
    /// </summary>
    private System.Collections.IEnumerator Wait(float seconds, System.Action onFire)
    {
      yield return new WaitForSeconds(seconds);
      if (onFire != null) onFire();
    }


    /// <summary>
    /// Editor view: a yellow sphere at the look-at point, plus a cyan dot where the mouth ray hits
    /// feeding_plane with a line from it to the food center.
    /// </summary>
    private void OnDrawGizmos()
    {
      Gizmos.color = Color.yellow;
      Gizmos.DrawSphere(CalculatelookAtPosition(), 0.08f);

      Gizmos.color = Color.cyan;
      RaycastHit hit;
      Vector3 camToTarget = _trueMouth.position - Camera.main.transform.position;
      if (Physics.Raycast(Camera.main.transform.position, camToTarget, out hit, Mathf.Infinity, LayerMask.GetMask(COLLIDER_LAYER_NAME)))
      {
        Gizmos.DrawSphere(hit.point, 0.01f);
        Gizmos.DrawLine(hit.point, TtargetFoodCenter);
      }
    }
  }
}
