/*
 * Delays a button's click listeners: DoDelayed disables the sibling Button component, waits 0.3
 * seconds in a coroutine, re-enables it and then invokes the serialized onClick event, so taps
 * during the pause are not handled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

public class AnimatedUIButton : MonoBehaviour
{
    /// <summary>
    /// FormerlySerializedAs keeps listeners that scenes saved under the old field name "onClick".
    /// </summary>
    [FormerlySerializedAs("onClick")]
    [SerializeField]
    private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

    [System.Serializable]
    public class ButtonClickedEvent : UnityEvent { }

    public ButtonClickedEvent onClick
    {
        get { return m_OnClick; }
        set { m_OnClick = value; }
    }

    public void DoDelayed()
    {
        GetComponent<Button>().enabled = false;
        StartCoroutine(Do());
    }

    private IEnumerator Do()
    {
        yield return new WaitForSeconds(0.3f);
        GetComponent<Button>().enabled = true;
        m_OnClick.Invoke();
    }
}
