/*
 * Points at one asset for bundling and, when enabled in edit or play mode, renames its GameObject
 * to the asset's name.
 */
using UnityEngine;

namespace Dramevio.PreSchool.AssetBundler
{
    [ExecuteInEditMode]
    public class AssetNode : MonoBehaviour
    {
        public Object asset;
        public bool needCopyToStreamingAssets;

        public void OnEnable()
        {
            if (asset != null)
            {
                name = asset.name;
            }
        }
    }
}
