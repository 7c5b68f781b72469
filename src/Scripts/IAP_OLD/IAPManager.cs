using UnityEngine;

namespace Dramevio.PreSchool
{
    /// <summary>In-app purchases (billing stand-in, no store here): nothing is bought through it yet, so it answers no purchase as paid.</summary>
    public class IAPManager : MonoBehaviour
    {
    }
}
