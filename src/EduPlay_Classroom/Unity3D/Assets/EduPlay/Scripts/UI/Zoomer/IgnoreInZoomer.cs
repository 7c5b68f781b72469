using UnityEngine;

namespace Preschool.Zoomer
{
    /// <summary>Marks a part of an object that the Zoomer's copy leaves out.</summary>
    public class IgnoreInZoomer : MonoBehaviour
    {
    }
}
