using UnityEngine;

/// <summary>Turns the object to face the main camera.</summary>
public class Billboard : MonoBehaviour
{
    private void LateUpdate()
    {
        if (Camera.main != null)
            transform.rotation = Camera.main.transform.rotation;
    }
}
