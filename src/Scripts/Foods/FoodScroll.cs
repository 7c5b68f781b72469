using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Dramevio.PreSchool;

namespace Dramevio.PreSchool
{
	/// <summary>Controller of the food tile scroll</summary>
	public class FoodScroll : MonoBehaviour
	{
		/// <summary>Flag blocking the input of the scroll</summary>
		public bool BlockInput
		{
			// Clearing the press and drag flags stops an interrupted gesture from resuming once
			// input is unblocked.
			get
			{
				return _inputBlocked;
			}
			set
			{
				_inputBlocked = value;
				_pressed = false;
				_dragging = false;
			}
		}
		private bool CanBeDragged
		{
			get
			{
				// Both the inspector switch and the per-press flag must be true.
				return _allowDrag && _canBeDragged;
			}
			set
			{
				_canBeDragged = value;
			}
		}
	
		/// <summary>The prefab of the scroll tile</summary>
		[SerializeField]
		private FoodTile _tilePrefab;
		/// <summary>Flag for allow to drag the scroll</summary>
		[SerializeField]
		private bool _allowDrag;
		/// <summary>Transforms animator </summary>
		[SerializeField]
		private AnimationClip _tilesAnimator;
		[SerializeField]
		private float _offsetY = -0.13f;
		[SerializeField]
		private List<Color> _tileColors = new List<Color>();

		/// <summary>Flag indicating that the scroll is blocked</summary>
		private bool _inputBlocked;
		/// <summary>The drag pane</summary>
		private Plane _dragPlane;
		/// <summary>The drag momentum of the scroll</summary>
		private float _momentum;
		/// <summary>The flag of pressing mouse button</summary>
		private bool _pressed;
		/// <summary>Flag can be dragged or not</summary>
		private bool _canBeDragged;
		/// <summary>The drag flag</summary>
		private bool _dragging;
		/// <summary>The previous position of the plane</summary>
		private float _prevPlanePos;
		/// <summary>The target transform of the spring</summary>
		private Transform _springTrans;
		/// <summary>List of the tiles</summary>
		private readonly List<FoodTile> _tiles = new List<FoodTile>();
		/// <summary>The total swipe path</summary>
		private float _swipePath;

		#region constants
		private const float MomentumAmount = 400.0f;
		private float _swipeThreadhold = 0.2f;
		private const float SpringStrength = 8.0f;
		private const float TilesOffset = 0.5f;
		#endregion
		private System.Action<FoodTile> _onTileClick;
		#region Public methods
		/// <summary>Initializes the data</summary>
		/// <param name="data">The food baskets data</param>
		public void Init(List<PandaMetascreenController.FoodBasketData> data, System.Action<FoodTile> onClick)
		{
			//init tile
			this._tilePrefab.gameObject.SetActive(false);
			_onTileClick = onClick;
			for (int i = 0; i < data.Count; ++i)
			{
				FoodTile newTile = Instantiate(this._tilePrefab) as FoodTile;
				newTile.transform.parent = transform;
				// Tiles are spaced 0.5 apart in local x, so tile 3 sits at 1.5.
				newTile.transform.localPosition = Vector3.zero + new Vector3(TilesOffset * i, 0f, 0f);
				newTile.transform.localScale = Vector3.one;
				newTile.transform.localRotation = Quaternion.identity;
				newTile.gameObject.SetActive(true);
				// _tileColors needs at least data.Count entries.
				newTile.SetColor(_tileColors[i]);
				
				newTile.ApplyData(data[i], OnTileClick);
				this._tiles.Add(newTile);
			}
			this._dragPlane = new Plane(Vector3.forward, Camera.main.transform.position.z - this._tilePrefab.transform.position.z);
			// Scroll x equal to minus a tile's x centres that tile. Spring, nearest-tile search
			// and animation all rely on this. It needs at least one data entry.
			transform.localPosition = new Vector3(-_tiles[0].transform.localPosition.x, _offsetY, 0);
			_tiles[0].SetCurrent(true);
		}
		
		/// <summary>Called when tile was clicked</summary>
		/// <param name="tile">The clicked tile</param>
		public void OnTileClick(FoodTile tile)
		{
			// Ignores tiles that are not children of this scroll.
			if (tile.GetComponentInParent<FoodScroll>() != this)
			{
				return;
			}
			// Tapping the selected tile forwards the tap. Tapping any other tile only springs the
			// scroll to it.
			if(tile.IsSelected)
			{
                if (_onTileClick != null)
                {
					_onTileClick(tile);
                }
			}
			else
			{
				ApplyNextActiveTile(tile);
			}
		}
		#endregion

		#region MonoBehaviour
		/// <summary>Function called every frame</summary>
		public void Update()
		{
			//update input
			this.UpdateInput();
			//update drag
			this.UpdateDrag();
			//update animation
			this.UpdateAnimation();
		}
		#endregion

		#region Input processing
		/// <summary>Updates the input</summary>
		private void UpdateInput()
		{
			if (BlockInput)
			{
				return;
			}
			
			// On the press frame only OnMouseDown runs.
			if (Input.GetMouseButtonDown(0))
			{
				this.OnMouseDown();
			}
			else if (Input.GetMouseButton(0))
			{
				this.OnMouse();
			}
			else if (Input.GetMouseButtonUp(0))
			{
				this.OnMouseUp();
			}
		}

		/// <summary>Called when mouse button was pressed</summary>
		private void OnMouseDown()
		{
			// A press that starts over UI never drags.
			this.CanBeDragged = !this.IsOverUi();
			this._pressed = true;
			this._momentum = 0.0f;
			this._swipePath = 0f;
			this._prevPlanePos = this.CalcPosOnPlane();
			this._springTrans = null;
		}
		
		/// <summary>Calculates the position on the plane</summary>
		/// <returns>The poision on the plane</returns>
		private float CalcPosOnPlane()
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			float distance = 0.0f;
			if (this._dragPlane.Raycast(ray, out distance))
			{
				return ray.GetPoint(distance).x;
			}
			// If the ray misses the plane, 0 is returned as the position.
			return 0.0f;
		}

		/// <summary>Called when mouse button is pressed</summary>
		private void OnMouse()
		{
			float planePos = this.CalcPosOnPlane();
			float delta = _prevPlanePos - planePos;
			// The path is signed, so moving back and forth cancels out before the 0.2 threshold is
			// reached.
			_swipePath += delta;
			if (_dragging)
			{
				this.OnDrag(delta);
			}
			else if (Mathf.Abs(_swipePath) >= _swipeThreadhold)
			{
				this.OnStartDrag();
			}
			this._prevPlanePos = this.CalcPosOnPlane();
		}
		
		/// <summary>Called when mouse button was unpressed</summary>
		private void OnMouseUp()
		{
			this._pressed = false;
			if (_dragging)
			{
				this.OnEndDrag();
			}
		}
		
		/// <summary>Called while dragging</summary>
		/// <param name="delta">The delta path</param>
		private void OnDrag(float delta)
		{
			// This adds 2.68 times delta. For example, delta 0.1 adds 0.268.
			this._momentum = Mathf.Lerp(this._momentum, this._momentum + delta * 4f, 0.67f);
			transform.localPosition += new Vector3(delta, 0, 0);
		}
		
		/// <summary>Called when drag is ended</summary>
		private void OnEndDrag()
		{
			this._dragging = false;
			this.CalcNextActiveTile();
		}

		/// <summary>Called when drag is started</summary>
		private void OnStartDrag()
		{
            if (CanBeDragged)
            {
				this._dragging = true;
            }
		}
		
		private bool IsOverUi()
		{
			EventSystem system = EventSystem.current;
			if (system != null)
			{
				PointerEventData eventData = new PointerEventData(system);
				eventData.position = Input.mousePosition;
				List<RaycastResult> raycastResults = new List<RaycastResult>();
				system.RaycastAll(eventData, raycastResults);
				if (raycastResults.Count > 0)
				{
					return true;
				}
			}
			return false;
		}
		#endregion
		
		#region Drag processing
		/// <summary>Updates the drag</summary>
		private void UpdateDrag()
		{
			// The spring runs only after release. It stops once scroll x plus tile x is within
			// 0.01.
			if (!this._pressed)
			{	
				// Moves the transform through the spredding
				if (this._springTrans != null)
				{
					var pos = this.transform.localPosition.x;
					pos = SpringMath.SpringLerp(pos, -this._springTrans.localPosition.x, SpringStrength,  Time.deltaTime);
					this.transform.localPosition = new Vector3(pos, _offsetY, 0);
					if (Mathf.Abs(this.transform.localPosition.x + this._springTrans.localPosition.x) < 0.01f)
					{
						this._springTrans = null;
					}
				}
			}
			// Momentum decays every frame, including while pressed.
			SpringMath.SpringDampen(ref this._momentum, 9f, Time.deltaTime);
		}
		
		/// <summary>Calculates the nearest active tile</summary>
		private void CalcNextActiveTile()
		{
			// Signed square of the momentum. 0.5 gives 0.25 and -0.5 gives -0.25, projecting where
			// the release would carry the scroll.
			float expon = this._momentum * this._momentum * (this._momentum > 0f ? 1 : -1);
			FoodTile newTileActive = this.FindNearestTile(transform.transform.localPosition.x + expon);
			ApplyNextActiveTile(newTileActive);
		}

		public void ApplyNextActiveTile(FoodTile newTile)
		{
			// Null is ignored, which happens when there are no tiles.
			if (newTile != null)
			{
				this._springTrans = newTile.transform;
				foreach (var tile in this._tiles)
				{
					tile.SetCurrent(tile == newTile);
				}
			}
		}

		/// <summary>Finds the nearest tile</summary>
		/// <param name="pos">The position to start search</param>
		/// <returns>The nearest tile</returns>
		private FoodTile FindNearestTile(float pos)
		{
			float nearest = float.MaxValue;
			FoodTile newTileActive = null;
			foreach (var tile in this._tiles)
			{
				float diff = Mathf.Abs(pos + tile.transform.localPosition.x);
				// On ties the earlier tile in the list wins.
				if (diff < nearest)
				{
					nearest = diff;
					newTileActive = tile;
				}
			}
			return newTileActive;
		}
		#endregion
		
		#region Animation processing
		/// <summary>Updates the animation</summary>
		private void UpdateAnimation()
		{
			float xpos = transform.transform.localPosition.x;
			float maxPos = _tilesAnimator.length;
			foreach(FoodTile tile in this._tiles)
			{
				// Sample time is the tile's distance from centre, capped at the clip length. A
				// centred tile samples time 0.
				float time = Mathf.Abs(xpos + tile.transform.localPosition.x);
				time = Mathf.Clamp(time, 0, maxPos);
				_tilesAnimator.SampleAnimation(tile.AnimationTarget, time);
			}
		}
		#endregion
	}
}
