/*
 * Plays a flipbook on the _AlphaTex slot of this renderer's material. It steps the texture offset
 * through a grid of tiles at a set frame rate and then calls onFinish. Awake, WashPaper and
 * PaintingOnPaper swap in a mask entry and its grid, while StartAnimation replays the current one
 * forwards or backwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal class AnimateTiledTexture : MonoBehaviour
{

	private Material _currMaterial;
    private int _columns = 2;
    private int _rows = 2;
	private float _framesPerSecond = 10f;
    [SerializeField]
    private List<AnimatedTexture> _animatedTextures;

    [Serializable]
    public class AnimatedTexture
    {
        public Texture alphaMask;
        public int columns = 2;
        public int rows = 2;
        public float framesPerSecond = 10f;
    }

    void Awake()
    {
        // Renderer.material gives this renderer its own material instance, so offsets set here do
        // not affect other objects.
        _currMaterial = GetComponent<MeshRenderer>().material;
        ChangeAlphaMask(_animatedTextures[0]);
    }

    public void WashPaper(Action onFinish)
    {
        ChangeAlphaMask(_animatedTextures[1]);
        StartCoroutine(Cycle(onFinish));
    }

    public void PaintingOnPaper(Action onFinish)
    {
        ChangeAlphaMask(_animatedTextures[0]);
        StartCoroutine(Cycle(onFinish));
    }

    public void StartAnimation(Action onFinish, bool startToEnd = true)
    {
        StartCoroutine(Cycle(onFinish, startToEnd));
    }
    /// <summary>
    /// The offset is set after stepping, so the loop never sets the starting tile. On a 2x2 grid,
    /// forward shows tiles 1, 2, 3 and backward shows 2, 1, 0, each held for 1/framesPerSecond
    /// seconds (0.1 s at 10).
    /// </summary>
    IEnumerator Cycle(Action onFinish, bool toEnd = true)
	{
	    int index;
	    int increment;
        if (toEnd)
        {
            index = 0;
            increment = 1;
        }
        else
        {
            index = _rows * _columns - 1;
            increment = -1;
        }

		while (IsStop(index, toEnd))
		{
		    index += increment;
            SestTextureOffset(index);
			yield return new WaitForSeconds(1f / _framesPerSecond);
		}
        if (onFinish != null)
        {
            onFinish();
        }
	}

    private void ChangeAlphaMask(AnimatedTexture newTexture)
    {
        if (_currMaterial != null)
        {
            _currMaterial.SetTexture("_AlphaTex", newTexture.alphaMask);
            _columns = newTexture.columns;
            _rows = newTexture.rows;
            _framesPerSecond = newTexture.framesPerSecond;
            // One tile fills the mesh: 4 columns and 2 rows give a scale of (0.25, 0.5).
            Vector2 scale = new Vector2(1 / (float)_columns, 1 / (float)_rows);
            _currMaterial.SetTextureScale("_AlphaTex", scale);
        }
        else
        {
            Debug.LogError("Material not found");
        }
    }

    private void SestTextureOffset(int index)
    {
        // x is the column share of index, and y counts rows down from the top. On a 2x2 grid,
        // index 0 gives (0, 0.5) and index 3 gives (0.5, 0).
        Vector2 offset = new Vector2(index / (float)_columns - (int)(index / _columns), 1 - (1 / (float)_rows) - (int)(index / _columns) / (float)_rows);
        _currMaterial.SetTextureOffset("_AlphaTex", offset);
    }

	/// <summary>
	/// True while another frame remains in the chosen direction; Cycle loops while it holds.
	/// </summary>
	bool IsStop(int index, bool toEnd = true)
	{
	    if (toEnd)
	    {
	        return index + 1 < _rows*_columns;
	    }
	    return index > 0;
	}
}
