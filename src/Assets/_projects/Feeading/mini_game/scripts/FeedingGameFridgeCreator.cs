/*
 * Builds one fridge mesh out of quads and places one food slot per shelf. CreateFridge stacks a
 * top section, SHELFS_COUNT shelf sections and a bottom section, each made of a front quad and a
 * side wall quad, and merges them into the mesh on _meshFilter. Init then clones _topShelfSlot
 * once per shelf as children of this transform, steps each clone down by _shelfLength, and exposes
 * the clones through Slots. Calling Init again destroys the previous slots before rebuilding, and
 * LoopInit repeats Init every two seconds for as long as that coroutine runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FeedingGameFridgeCreator : MonoBehaviour
{
    /// <summary>
    /// Mesh representing fridge
    /// </summary> 
    [SerializeField] MeshFilter _meshFilter;
    [SerializeField] GameObject _topShelfSlot;
    /// <summary>
    /// Width of each front quad along local X. The side wall quad starts at this offset to the
    /// right.
    /// </summary>
    [SerializeField] float _shelfWidth = 0.8f;
    /// <summary>
    /// Depth of the side wall quad along local Z. The top, the shelves and the bottom all use this
    /// same depth.
    /// </summary>
    [SerializeField] float _wallWidth = 0.8f;
    [SerializeField] float _topLength = 0.5f;
    [SerializeField] float _downLength = 0.5f;
    /// <summary>
    /// Height of one shelf section. It is also the vertical spacing between the cloned slots.
    /// </summary>
    [SerializeField] float _shelfLength = 0.3f;

    const int SHELFS_COUNT = 4; // Fridge initial settings

    /// <summary>
    /// Replaced by a new list on every Init. It is null until the first Init, so Slots returns null
    /// before then.
    /// </summary>
    List<Transform> _shelfs; // Slots for food. Filled while Fridge is created

    Action _deselectAction;
    Action<PickedFood> _submitAction;

    // PROPERTIES
    public List<Transform> Slots { get { return _shelfs; } }
    public float ShelfLength { get { return _shelfLength; } }

    // UV MAP PROPERTIES
    static MeshCreator.UVMap FridgeShelfUV
    {
        // Each read builds a new UVMap holding the atlas coordinates for a shelf front quad.
        get
        {
            return new MeshCreator.UVMap()
            {
                LeftDown  = new Vector2(0.99f, 0.1523f),
                LeftUp    = new Vector2(0.75f, 0.1523f),
                RightUp   = new Vector2(0.75f, 1f),
                RightDown = new Vector2(0.99f, 1f)
            };
        }
    }
    static MeshCreator.UVMap FridgeWallUV
    {
        // The side quad of every section uses this map, whether it belongs to the top, a shelf or
        // the bottom.
        get
        {
            return new MeshCreator.UVMap()
            {
                LeftDown  = new Vector2(0.9f, 0f),
                LeftUp    = new Vector2(0.9f, 0.1f),
                RightUp   = new Vector2(1f, 0.1f),
                RightDown = new Vector2(1f, 0f)
            };
        }
    }
    static MeshCreator.UVMap FridgeTopUV
    {
        get
        {
            return new MeshCreator.UVMap()
            {
                LeftDown = new Vector2(0.7386f, 0.1357f),
                LeftUp = new Vector2(0.7386f, 0.0537f),
                RightUp = new Vector2(0.0075f, 0.0537f),
                RightDown = new Vector2(0.0075f, 0.1357f)
            };
        }
    }
    static MeshCreator.UVMap FridgeBottomUV
    {
        get
        {
            return new MeshCreator.UVMap()
            {
                LeftDown = new Vector2(0.6865f, 0.1555f),
                LeftUp = new Vector2(0.4978f, 0.1555f),
                RightUp = new Vector2(0.4978f, 0.991f),
                RightDown = new Vector2(0.6865f, 0.991f)
            };
        }
    }

    void Awake()
    {
    }



    /// <summary>
    /// Next method calls Init() every 2 seconds. 
    /// </summary> 
    public IEnumerator LoopInit()
    {
        // The loop never ends by itself. It stops only when the coroutine is stopped or the object
        // is disabled or destroyed, and each pass rebuilds both the mesh and the slots.
        while (true)
        {
            Init();
            yield return new WaitForSeconds(2f);
        }
    }
    public void Init()
    {
        // Destroy takes effect at the end of the frame, but the list is swapped at once, so Slots
        // never hands out the old clones after this call.
        if (_shelfs != null)
        {
            foreach (Transform shelf in _shelfs)
            {
                Destroy(shelf.gameObject);
            }
        }

        _shelfs = new List<Transform>();

        int shelfCount = SHELFS_COUNT;

        // Create Mesh, representing fridge
        _meshFilter.mesh = CreateFridge(shelfCount);

        // Create literal slots where food must be placed
        if (_topShelfSlot)
        {
            // Without a template the mesh is still built but Slots stays empty. Clone i gets the
            // template's local Y minus i shelf heights, so with 0.3 the slots sit at offsets 0,
            // -0.3, -0.6 and -0.9.
            for(int i = 0; i < shelfCount; i++)
            {
                var newShelfSlot = Instantiate(_topShelfSlot);

                // SetParent keeps the world position, but the next lines overwrite local scale,
                // rotation and position, so only the template's local position counts. Each clone
                // is turned 180 degrees about Y and named shelf_1 through shelf_4.
                newShelfSlot.transform.SetParent(transform);
                newShelfSlot.transform.localScale = Vector3.one;
                newShelfSlot.transform.localEulerAngles = new Vector3(0, 180, 0);
                newShelfSlot.name = "shelf_" + (i + 1);
                newShelfSlot.transform.localPosition = new Vector3(_topShelfSlot.transform.localPosition.x, _topShelfSlot.transform.localPosition.y - _shelfLength * i, _topShelfSlot.transform.localPosition.z);
                
                _shelfs.Add(newShelfSlot.transform);
            }
        }
    }

    internal int GetChildTransformIndex(Transform trans)
    {
        // Searches direct children only; deeper descendants and unrelated transforms return -1.
        // The index counts every child, slot clones included.
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i) == trans)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Creates a fridge with shelfs
    /// </summary>
    Mesh CreateFridge(int shelfCount)
    {
        // The top starts at the origin, the shelves start one shelf height below it, and the
        // bottom starts below all shelves. With the defaults that is y = -(0.3 × 4 + 0.5) = -1.7,
        // one bottom height below the last shelf's origin at -1.2.
        Vector3 origin = Vector3.zero;

        CombineInstance[] shelfCombineses = new CombineInstance[3];
        shelfCombineses[0].mesh = FridgeTop(origin, _topLength, _shelfWidth, _wallWidth);
        shelfCombineses[1].mesh = FridgeShelfs(origin - Vector3.up * _shelfLength, _shelfLength, _shelfWidth, _wallWidth, shelfCount);
        shelfCombineses[2].mesh = FridgeBottom(origin - Vector3.up * (_shelfLength * shelfCount + _downLength), _downLength, _shelfWidth, _wallWidth);

        Mesh fridge = new Mesh();
        // mergeSubMeshes true yields a single submesh. useMatrices false keeps the vertices as
        // built, because the CombineInstance transforms are never set.
        fridge.CombineMeshes(shelfCombineses, true, false);

        return fridge;
    }

    /// <summary>
    /// Create fridge shelfs with walls
    /// </summary>
    Mesh FridgeShelfs(Vector3 origin, float length, float widthShelf, float widthWall, int count)
    {
        CombineInstance[] shelfCombineses = new CombineInstance[count];
        for (int i = 0; i < count; i++)
        {
            // Shelf i starts i shelf heights below the first one, so with origin y -0.3 and length
            // 0.3 the four shelves start at -0.3, -0.6, -0.9 and -1.2.
            shelfCombineses[i].mesh = FridgeShelf(origin - Vector3.up * length * i, length, widthShelf, widthWall);
        }
        Mesh fridge = new Mesh();
        fridge.CombineMeshes(shelfCombineses, true, false);

        return fridge;
    }

    Mesh FridgeShelf(Vector3 origin, float length, float widthShelf, float widthWall)
    {
        Vector3 right = Vector3.right * widthShelf;
        Vector3 forward = Vector3.forward * widthWall;

        CombineInstance[] shelfCombineses = new CombineInstance[2];
        // The front quad spans widthShelf along X and the section height along Y. The wall quad
        // starts at the front quad's right edge and runs widthWall along Z.
        shelfCombineses[0].mesh = MeshCreator.Quad(origin, right, Vector3.up * length, FridgeShelfUV);
        shelfCombineses[1].mesh = MeshCreator.Quad(origin + right, forward, Vector3.up * length, FridgeWallUV);

        Mesh fridge = new Mesh();
        fridge.CombineMeshes(shelfCombineses, true, false);

        return fridge;
    }
    /// <summary>
    /// FridgeTop and FridgeBottom build the same two quads as FridgeShelf and differ only in the
    /// front UV map.
    /// </summary>
    Mesh FridgeTop(Vector3 origin, float length, float widthShelf, float widthWall)
    {
        Vector3 right = Vector3.right * widthShelf;
        Vector3 forward = Vector3.forward * widthWall;

        CombineInstance[] shelfCombineses = new CombineInstance[2];
        shelfCombineses[0].mesh = MeshCreator.Quad(origin, right, Vector3.up * length, FridgeTopUV);
        shelfCombineses[1].mesh = MeshCreator.Quad(origin + right, forward, Vector3.up * length, FridgeWallUV);

        Mesh fridge = new Mesh();
        fridge.CombineMeshes(shelfCombineses, true, false);

        return fridge;
    }
    Mesh FridgeBottom(Vector3 origin, float length, float widthShelf, float widthWall)
    {
        Vector3 right = Vector3.right * widthShelf;
        Vector3 forward = Vector3.forward * widthWall;

        CombineInstance[] shelfCombineses = new CombineInstance[2];
        shelfCombineses[0].mesh = MeshCreator.Quad(origin, right, Vector3.up * length, FridgeBottomUV);
        shelfCombineses[1].mesh = MeshCreator.Quad(origin + right, forward, Vector3.up * length, FridgeWallUV);

        Mesh fridge = new Mesh();
        fridge.CombineMeshes(shelfCombineses, true, false);

        return fridge;
    }
}
