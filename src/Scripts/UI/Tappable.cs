/*
 * Turns taps and UI selection events into callbacks. An EasyTouch simple tap on this object, or an
 * EventSystem submit, fires OnSubmitAction, while select and deselect fire their own actions.
 * Event-system calls pass a new empty Gesture because they have no touch data.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class Tappable : MonoBehaviour, ISelectHandler, ISubmitHandler, IDeselectHandler
{
    public Action<Tappable, Gesture> OnSubmitAction;
    public Action<Tappable, Gesture> OnSelectAction;
    public Action<Tappable, Gesture> OnDeselectAction;

    private void Awake()
    {
        // Only warns; EventSystem select, submit and deselect still reach this component.
        if(GetComponent<Collider>()==null && GetComponent<Collider2D>()==null)
        {
            Debug.LogWarning(this+" will not react on touch since no collider is attached");
        }
    }

    /// <summary>
    /// The subscription follows the enabled state, so a disabled object gets no tap callbacks.
    /// </summary>
    private void OnEnable()
    {
        EasyTouch.On_SimpleTap+=On_SimpleTap;
    }

    private void OnDisable()
    {
        EasyTouch.On_SimpleTap-=On_SimpleTap;
    }

    protected virtual void On_SimpleTap(Gesture gesture)
    {
        // Every simple tap reaches every enabled Tappable; this check keeps only taps that picked
        // this object.
        if(gesture.pickedObject==gameObject)
        {
            if(OnSubmitAction!=null)
            {
                OnSubmitAction(this, gesture);
            }
        }
    }
    
    public virtual void OnSelect(BaseEventData eventData)
    {
        if(OnSelectAction!=null)
        {
            OnSelectAction(this, new Gesture());
        }
    }

    public virtual void OnSubmit(BaseEventData eventData)
    {
        if(OnSubmitAction!=null)
        {
            OnSubmitAction(this, new Gesture());
        }
    }

    public virtual void OnDeselect(BaseEventData eventData)
    {
        if(OnDeselectAction!=null)
        {
            OnDeselectAction(this, new Gesture());
        }
    }

}
