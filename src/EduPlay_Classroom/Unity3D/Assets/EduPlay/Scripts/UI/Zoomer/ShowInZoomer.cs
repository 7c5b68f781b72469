using UnityEngine;

namespace Preschool.Zoomer
{
    /// <summary>Marks a hidden part of an object that the Zoomer's copy shows.</summary>
    public class ShowInZoomer : MonoBehaviour
    {
    }
}
