/*
 * Draws a UI outline by turning the graphic's triangle stream into eight coloured copies offset
 * toward the corners and edges by effectDistance, with the uncoloured vertices placed last in the
 * stream so they render above the outline.
 */
using System.Collections.Generic;

namespace Game.Utils
{
    using UnityEngine;
    using UnityEngine.UI;

    // Puts the outline on top of the original graphic, rather than below it.
    public class BetterOutline : Outline
    {
        /// <summary>
        /// One buffer reused by every instance and cleared on each call, so mesh rebuilds don't
        /// allocate a new list.
        /// </summary>
        private static List<UIVertex> sharedList = new List<UIVertex>();

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;

            sharedList.Clear();
            vh.GetUIVertexStream(sharedList);

            var capacity = sharedList.Count * 5;
            if (sharedList.Capacity < capacity)
                sharedList.Capacity = capacity;

            var start = 0;
            var end = sharedList.Count;
            // Each call recolours and offsets the block [start, Count) in place and appends an
            // untouched copy of it, so the original vertices keep moving to the tail; for a
            // 6-vertex quad the list ends with 54 entries, 48 outline vertices then the original
            // 6.
            ApplyShadowZeroAlloc(sharedList, effectColor, start, sharedList.Count, effectDistance.x, effectDistance.y);

            start = end;
            end = sharedList.Count;
            ApplyShadowZeroAlloc(sharedList, effectColor, start, sharedList.Count, effectDistance.x, -effectDistance.y);

            start = end;
            end = sharedList.Count;
            ApplyShadowZeroAlloc(sharedList, effectColor, start, sharedList.Count, -effectDistance.x, effectDistance.y);

            start = end;
            end = sharedList.Count;
            ApplyShadowZeroAlloc(sharedList, effectColor, start, sharedList.Count, -effectDistance.x, -effectDistance.y);

            start = end;
            end = sharedList.Count;
            ApplyShadowZeroAlloc(sharedList, effectColor, start, sharedList.Count, 0f, -effectDistance.y);

            start = end;
            end = sharedList.Count;
            ApplyShadowZeroAlloc(sharedList, effectColor, start, sharedList.Count, 0f, effectDistance.y);

            start = end;
            end = sharedList.Count;
            ApplyShadowZeroAlloc(sharedList, effectColor, start, sharedList.Count, -effectDistance.x, 0f);

            start = end;
            ApplyShadowZeroAlloc(sharedList, effectColor, start, sharedList.Count, effectDistance.x, 0f);

            vh.Clear();
            vh.AddUIVertexTriangleStream(sharedList);
        }
    }
}
