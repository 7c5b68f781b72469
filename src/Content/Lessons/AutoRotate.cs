/*
 * Spins the attached RectTransform around its Z axis each frame at _speed degrees per second,
 * scaled by Time.deltaTime so the rate does not depend on frame rate.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class AutoRotate : MonoBehaviour {
	[SerializeField] private float _speed = 360f;

	private RectTransform _rectTransform;

	private void Awake() {
		_rectTransform = GetComponent<RectTransform>();
	}

	private void Update() {
		_rectTransform.rotation = Quaternion.Euler(_rectTransform.rotation.eulerAngles + new Vector3(0, 0, _speed * Time.deltaTime));
	}
}
