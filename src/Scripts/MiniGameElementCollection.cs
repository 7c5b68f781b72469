/*
 * A component holding an inspector-editable list of mini-game elements.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.PreSchool
{
    public class MiniGameElementCollection : MonoBehaviour
    {
        public List<MiniGameElement> Elements = new List<MiniGameElement>();
    }
}
