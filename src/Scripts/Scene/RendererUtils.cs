/*
 * Extension method that merges the world-space bounds of all renderers under a transform into one
 * axis-aligned box.
 */
using UnityEngine;

public static class RendererUtils
{

    /// <summary>
    /// Includes the parent's own Renderer. Example: boxes (0,0,0)-(1,1,1) and (-1,0.5,0)-(0.5,2,3)
    /// give min (-1,0,0) and max (1,2,3). With no renderers, it returns a default zero-size Bounds
    /// at the origin.
    /// </summary>
    public static Bounds GetTotalBoundsByRenderers(this Transform parent, bool includeInactive=false)
    {
        Renderer[] renderers=parent.GetComponentsInChildren<Renderer>(includeInactive);

        if(renderers.Length>0)
        {
            Bounds bounds=renderers[0].bounds;
            Vector3 min=bounds.min;
            Vector3 max=bounds.max;
            for(int i=1; i<renderers.Length; i++)
            {
                bounds=renderers[i].bounds;

                if(bounds.min.x<min.x)
                    min.x=bounds.min.x;
                if(bounds.max.x>max.x)
                    max.x=bounds.max.x;

                if(bounds.min.y<min.y)
                    min.y=bounds.min.y;
                if(bounds.max.y>max.y)
                    max.y=bounds.max.y;

                if(bounds.min.z<min.z)
                    min.z=bounds.min.z;
                if(bounds.max.z>max.z)
                    max.z=bounds.max.z;
            }
            // bounds holds the last renderer's box here; SetMinMax overwrites it with the merged
            // extent.
            bounds.SetMinMax(min, max);
            return bounds;
        }
        return new Bounds();
    }
}
