using UnityEngine;

/// <summary>
/// Класс для хранения настроек зума камеры, например:
/// Одних настроек для телефонов и других для таболетов
/// </summary>
public class CameraZoomParams : MonoBehaviour
{
    [SerializeField] private Vector3 _localPosition;
    [SerializeField] private Vector3 _localRotation;
    [SerializeField] private float _duration = 0.8f;

    /// <summary>
    /// Read-only; the values come only from the serialized fields set in the inspector.
    /// </summary>
    public Vector3 LocalPosition => _localPosition;
    public Vector3 LocalRotation => _localRotation;
    public float Duration => _duration;
}
