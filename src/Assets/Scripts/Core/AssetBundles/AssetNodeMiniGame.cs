/*
 * AssetNode subtype with no added members; searches for AssetNode also find it.
 */
using UnityEngine;

namespace Dramevio.PreSchool.AssetBundler
{
    [ExecuteInEditMode]
    public class AssetNodeMiniGame : AssetNode
    {
    }
}
