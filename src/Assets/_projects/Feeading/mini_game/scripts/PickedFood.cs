/*
 * A draggable food item that remembers its parent and local pose from Start. Grab cancels any
 * pending removal, re-arms the drop sound and plays the take animation. ComeBack stops the
 * rigidbody and plays the return animation; DoReturn reparents and restores position and rotation,
 * and EndReturning turns the animator off, restores scale and re-enables colliders.
 * DestroyAfterTime starts an 8 second countdown, after which it reports the position, disables
 * colliders, freezes the body and plays the kill animation. DoDestroy removes the object.
 */
using System;
using System.Collections;
using UnityEngine;

public class PickedFood : MonoBehaviour
{
    public System.Action  deselectAction; 
    public System.Action<PickedFood> submitAction;

    Animator _animator;
    Material _material;

    Coroutine _destroyingCoroutine;

    const string TAKE_KEY = "take"; // анимация схватывания еды
    const string DESTRRIY_KEY = "kill"; //анимация когда еда исчезает в воздухе
    const string RETURN_KEY = "return"; //анимация возвращения еды на место в холодильнике

    /// <summary>
    /// Captured in Start. DoReturn reparents the item here before restoring its local values.
    /// </summary>
    Transform _startParent;

    /// <summary>
    /// Starts false and is reset by Grab. The first collision after that sets it, so the drop sound
    /// plays once per grab.
    /// </summary>
    bool _isDroped;

    [SerializeField] FoodsSettings.FoodTypes _foodType = FoodsSettings.FoodTypes.Orange;
    [SerializeField] Gradient _gradient;
    public FoodsSettings.FoodTypes FoodType { get { return _foodType; } }
    public Gradient ParticlesGradient { get { return _gradient; } }

    float DESTROYING_TIME = 8f;

    Vector3 _startPosition = Vector3.zero;
    Quaternion _startRotation = Quaternion.identity;
    Vector3 _startScale = Vector3.one;

    #region SOUND_CONST
    //Ключи для звуков
    const string FOOD_DESEPEARING_SOUND = "FoodDesepearing";
    const string DROP_SOUND = "FoodDrop";
    const string TAKE_FOOD_SOUND = "TakeFood";
    #endregion

    void Start()
    {
        _animator = GetComponent<Animator>();

        // These local values are relative to _startParent, so they only make sense after
        // reparenting back to it.
        _startPosition = transform.localPosition;
        _startRotation = transform.localRotation;
        _startScale = transform.localScale;

        _startParent = transform.parent;
    
    }

    public void DoReturn()
    {
        App.Instance.SoundPlayer.PlaySound("sfx/panda_food_drop");
        // Scale is not restored here; EndReturning does that.
        transform.SetParent(_startParent);
        transform.localPosition = _startPosition;
        transform.localRotation = _startRotation;
    }
    public void EndReturning()
    {
        // With the animator off it no longer drives the transform. Destroying and Return turn it
        // back on before triggering animations.
        _animator.enabled = false;
        transform.localScale = _startScale;
        Collider[] cols = GetComponentsInChildren<Collider>();
        foreach (Collider c in cols)
        {
            if (c)
            {
                c.enabled = true;
                // The root collider is re-enabled unchanged, while every child collider becomes a
                // trigger.
                if (c.gameObject != gameObject)
                {
                    c.isTrigger = true;
                }
            }
        }
    }
    public void DestroyAfterTime(Action<Vector3> beforeDestroy)
    {
        _destroyingCoroutine = StartCoroutine(Destroying(DESTROYING_TIME, beforeDestroy));
    }

    public void Grab()
    {
        // A grab during the 8 second countdown stops the pending removal.
        CancelDestroy();
        _isDroped = false;

        _animator.SetTrigger(TAKE_KEY);

        //звук взятия еды
        App.Instance.SoundPlayer.PlaySound("sfx/panda_take_food");
    }
    public void CancelDestroy()
    {
        if(_destroyingCoroutine != null)
        {
            StopCoroutine(_destroyingCoroutine);
            _destroyingCoroutine = null;
        }
    }
    public void ComeBack()
    {
        Return();
    }
    public void DoDestroy()
    {
        Destroy(gameObject);
    }

    IEnumerator Destroying(float time, Action<Vector3> beforeDestroy)
    {
        yield return new WaitForSeconds(time);

        // beforeDestroy receives the world position before the colliders go off. The object stays
        // in the scene until DoDestroy is called.
        beforeDestroy?.Invoke(transform.position);

        Collider[] cols = GetComponentsInChildren<Collider>();
        foreach (Collider c in cols)
        {
            c.enabled = false;
        }

        Rigidbody body = gameObject.GetComponent<Rigidbody>();
        if (body)
        {
            // Disabling gravity and zeroing both velocities keeps the body in place while the kill
            // animation plays.
            body.useGravity = false;
            body.angularVelocity = Vector3.zero;
            body.velocity = Vector3.zero;
        }
        
        _animator.enabled = true;
        _animator.SetTrigger(DESTRRIY_KEY);

        //Звук исчезновения еды
        App.Instance.SoundPlayer.PlaySound("sfx/panda_food_disappear");
    }

    void Return()
    {
        Rigidbody body = GetComponent<Rigidbody>();

        if (body)
        {
            body.angularVelocity = Vector3.zero;
            body.velocity = Vector3.zero;
        }

        _animator.enabled = true;
        _animator.SetTrigger(RETURN_KEY);
    }

    private void OnCollisionEnter(Collision col)
    {
        if(!_isDroped)
        {
            _isDroped = true;
            App.Instance.SoundPlayer.PlaySound("sfx/panda_food_drop");
        }
    }
}
