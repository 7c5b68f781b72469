/*
 * Exposes the world-space bounds of the assigned body renderer.
 */
using UnityEngine;

public class FoxBounds : MonoBehaviour
{
    [SerializeField]
    private Renderer _body;
    public Bounds Bounds { get { return _body.bounds; } }

    private void Update()
    {
    }
}
