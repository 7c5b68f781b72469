/*
 * Marks an object done by animating its material's _Outline width down to zero, and undone by
 * animating it back to the width it had at Awake. Only a MeshRenderer material that uses the
 * letter-object shader is accepted.
 */
using UnityEngine;
using System.Collections;

public class OutlineObjectDoneMarker : MonoBehaviour, IObjectDoneMarker {
    const string SYMBOLS_SHADER_NAME = "Dramevio/LetterObject";
    Material material;
    float _defaultOutlineWidth;    
    const float ANIM_DURATION_SEC = 0.5f;
    /// <summary>
    /// Throws when Awake found no suitable material, so MarkDone or MarkUndone on such an object
    /// fails inside the coroutine.
    /// </summary>
    private float OutlineWidth {
        get {
            if (!material)
                throw new System.Exception("GameObject does not have proper material");

            return material.GetFloat("_Outline");

        }
        set {
            if (!material)
                throw new System.Exception("GameObject does not have proper material");

            material.SetFloat("_Outline", value);            
        }
    }
    Coroutine _coroutine;

    void Awake() {
        var rend = GetComponent<MeshRenderer>();
        if (rend) {
            var mat = rend.material;
            if (mat.shader.name == SYMBOLS_SHADER_NAME) {
                material = mat;
                _defaultOutlineWidth = OutlineWidth;
            } else {
                Debug.LogError("GameObject must have shader " + SYMBOLS_SHADER_NAME);
            }                
        } else {
            Debug.LogError("GameObject must have renderer");
        }
    }        

	public void MarkDone() {
        if (_coroutine != null) StopCoroutine(_coroutine);
        _coroutine = StartCoroutine(SetOutlineWidthCoroutine(0));
    }

	public void MarkUndone() {
        if (_coroutine != null) StopCoroutine(_coroutine);
        _coroutine = StartCoroutine(SetOutlineWidthCoroutine(_defaultOutlineWidth));
    }

    /// <summary>
    /// Changes the width linearly over 0.5 s, starting from the current width. Example: going from
    /// 2 to 0, diff is -2, and with 0.25 s left the width is 0 - 0.5 × -2 = 1. A new call stops the
    /// old one and starts from wherever it left off.
    /// </summary>
    IEnumerator SetOutlineWidthCoroutine(float dest) {
        float timeLeft = ANIM_DURATION_SEC;
        var diff = dest - OutlineWidth;
        while (timeLeft > 0) {
            timeLeft -= Time.deltaTime;
            OutlineWidth = dest - (timeLeft / ANIM_DURATION_SEC) * diff;
            yield return true;
        }
        OutlineWidth = dest;
        _coroutine = null;
    }
}
