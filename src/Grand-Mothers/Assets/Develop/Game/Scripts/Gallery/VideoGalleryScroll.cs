/*
 * Drives a horizontal strip of video reward tiles that the user swipes with the mouse and that
 * snaps to one tile. Init builds one tile per reward of the requested type, wires wrap-around pad
 * navigation and centres the focused tile. After that, Update runs each frame. Pointer input moves
 * the strip and builds momentum. Release picks a tile from position plus momentum and springs the
 * strip to it. Each tile's clip is then sampled by its distance from the centre. The strip is
 * centred on a tile when its local x equals minus that tile's local x.
 */
using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.GamepadNavigation;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dramevio.PreSchool
{
    public class VideoGalleryScroll:MonoBehaviour
    {
        [SerializeField] private VideoGalleryTile _tilePrefab;
        [SerializeField] private Camera _camera;

        [SerializeField] private AnimationClip _tilesAnimator;

        private readonly List<VideoGalleryTile> _tiles = new List<VideoGalleryTile>();
        private bool _inputBlocked;

        /// <summary>
        /// Plane with a z-facing normal, built in Init; pointer rays hit it to give the world x
        /// used for dragging.
        /// </summary>
        private Plane _dragPlane;

        /// <summary>
        /// Built up by drag deltas, damped every frame and cleared on press; its signed square
        /// extends the snap target on release.
        /// </summary>
        private float _momentum;
        private bool _pressed;
        /// <summary>
        /// False when the press started over UI, which stops that press from ever turning into a
        /// drag.
        /// </summary>
        private bool _canBeDragged;
        private bool _dragging;
        /// <summary>
        /// Distance in plane units that the pointer must travel after the press before dragging
        /// begins.
        /// </summary>
        private float _swipeThreadhold = 0.2f;
        private float _prevPlanePos;
        /// <summary>
        /// The tile the strip is springing towards after release; null means no snap is running.
        /// </summary>
        private Transform _springTrans;

        private const float MomentumAmount = 400;
        private const float SpringStrength = 8f;
        [SerializeField] private float _offsetY = -0.13f;
        /// <summary>
        /// Signed sum of pointer deltas since the press, compared against the swipe threshold.
        /// </summary>
        private float _swipePath;
        
        /// <summary>
        /// Spacing in local x between neighbouring tiles: tile i sits at 0.4 * i, so tile 3 is at
        /// 1.2.
        /// </summary>
        private const float TilesOffset = 0.4f;
        
        private VideoGalleryTile _activeTile;

        private System.Action<VideoGalleryTile> _onTileClick;

        /// <summary>
        /// Setting this ends any press or drag at once, skipping the release snap that OnMouseUp
        /// would start.
        /// </summary>
        public bool BlockInput
        {
            get { return _inputBlocked; }
            set
            {
                _inputBlocked = value;
                _pressed = false;
                _dragging = false;

            }
        }

        /// <summary>
        /// Only rewards of type T get tiles, in list order. The index returned by NumberOfReward is
        /// used directly as the tile index for focus.
        /// </summary>
        public void Init<T>(VideoReward videoFocus, bool showUnlock, System.Action<VideoGalleryTile> onClick) where T:VideoReward
        {
            List<T> data = UnlockableRewards.Instance.GetReward<T>().ToList();

            _tilePrefab.gameObject.SetActive(false);
            _onTileClick = onClick; 
            
            // Each distinct atlas name is loaded once, and the sprites from all atlases go into
            // one list that is searched by sprite name.
            List<string> atlases = new List<string>();
            foreach (var reward in data)
            {
                if(!atlases.Contains(reward.ThumbnailSpriteAtlas))
                atlases.Add(reward.ThumbnailSpriteAtlas);
            }
            
            var atlas = new List<Sprite>();
            foreach (var atlasName in atlases)
            {
                atlas.AddRange(Resources.LoadAll<Sprite>(atlasName));
            }
            
                        
            PadNavigationElement[] _listPads = new PadNavigationElement[data.Count];
            for (int i = 0; i < data.Count; i++)
            {
                // The prefab was deactivated above, so each clone is activated explicitly. A
                // reward whose thumbnail name matches no sprite gets null and keeps the prefab's
                // texture.
                var tile = Instantiate(_tilePrefab);
                tile.transform.parent = transform;
                tile.transform.localPosition = Vector3.zero + new Vector3( TilesOffset * i, 0, 0);
                tile.transform.localScale = Vector3.one;
                tile.transform.localRotation = Quaternion.identity;
                tile.gameObject.SetActive(true);
                var navigationPadElement = tile.GetComponent<PadNavigationElement>();
                _listPads[i] = navigationPadElement;
                tile.ApplyData(data[i], atlas.Find(x => x.name == data[i].ThumbnailSpriteName), OnTileClick);
               _tiles.Add(tile);
            }
          
            //setup navigation
            var navGroup = GetComponentInParent<PadNavigationGroup>();
            for(int i = 0; i < _listPads.Length; i++)
            {
                // Passes null, the pad's current Down entry, the previous pad and the next pad.
                // The indices wrap, so with 3 tiles tile 0 gets 2 and 1, and tile 2 gets 1 and 0.
                _listPads[i].SetupNavigation(null, _listPads[i][MoveDirection.Down], _listPads[i > 0?  i - 1: _listPads.Length - 1], _listPads[(i + 1) % _listPads.Length], navGroup);
            }

            if (navGroup != null && _listPads.Length > 0)
                navGroup.Setup(_listPads, _listPads[0]);

            // The plane distance is the z gap between the camera and the tile prefab.
            _dragPlane = new Plane(Vector3.forward, _camera.transform.position.z - _tilePrefab.transform.position.z );

            // Focus falls back in order: the given reward if it is a T, else the last unlocked T,
            // else tile 0. The unlock effect is only allowed in the first case.
            int unlockId = 0;
            T videofocus = videoFocus as T;
            if (videofocus != null)
            {
                unlockId = UnlockableRewards.Instance.NumberOfReward(videofocus);
                
            }
            else
            {
                var reward = UnlockableRewards.Instance.GetLastUnlock<T>();
                if (reward != null)
                {
                    unlockId = UnlockableRewards.Instance.NumberOfReward(reward);
                }

                showUnlock = false;
            }

            print("Last unlock element in " + _tiles[0].Data.GetType() +": " + unlockId);            
            SetActiveTile(unlockId, showUnlock);
        }
        
        public void OnTileClick( VideoGalleryTile tile)
        {
            // Taps on tiles that belong to another scroll instance are ignored.
            if(tile.GetComponentInParent<VideoGalleryScroll>() != this) return;
            // A tap on the centred tile plays it if unlocked or gives locked feedback; a tap on
            // any other tile only moves focus to it.
            if (tile == _activeTile)
            {
                if (_onTileClick != null && tile.Data.Unlocked)
                    _onTileClick(tile);
                else if (!tile.Data.Unlocked)
                {
                    App.Instance.SoundPlayer.PlaySound("sfx/map_tap_locked_topic");
                    tile.ContainerAnimation.SetTrigger("tap");
                }
                   
            }
            else
            {
                ApplyNextActiveTile(tile);
            }
        }

        public void SetActiveTile(int id, bool showUnlock)
        {
            // Ids at or beyond the tile count leave position and focus unchanged.
            if(id>= _tiles.Count)
                return;
            
            _activeTile = _tiles[id];
            
            // Jumps without animation: tile 2 at x 0.8 puts the strip at x -0.8, which brings that
            // tile to the origin.
            transform.localPosition = new Vector3(-_tiles[id].transform.localPosition.x, _offsetY, 0);
            if(showUnlock)
                _activeTile.PlayUnlock();
           
        }

        public void Update()
        {
            UpdateInput();
            UpdateDrag();
                     
            UpdateAnimation();
        }

        private void UpdateInput()
        {
            if(BlockInput) return;
            // GetMouseButton is also true on the press frame, so the else-if chain runs only
            // OnMouseDown on that frame.
            if (Input.GetMouseButtonDown(0))
            {
                OnMouseDown();
            }
            else if(Input.GetMouseButton(0))
            {
                OnMouse();
            }
            else if (Input.GetMouseButtonUp(0))
            {
                OnMouseUp();
            }
        }

        private void OnMouseDown()
        {
            _canBeDragged = !IsOverUi();
            _pressed = true;
            _momentum = 0;
           _swipePath = 0;

            _prevPlanePos = CalcPosOnPlane();
            
            // Clearing the spring target stops any snap in progress, so the strip stays under the
            // pointer.
            _springTrans = null;
        }

        private float CalcPosOnPlane()
        {
            // Returns the world x where the pointer ray meets the drag plane, or 0 when the ray
            // misses it.
            Ray ray = _camera.ScreenPointToRay(Input.mousePosition);
            float offset;
            if (_dragPlane.Raycast(ray, out offset))
            {
                return ray.GetPoint(offset).x;
            }

            return 0;
        }
        
        private void OnMouse()
        {
            var planePos = CalcPosOnPlane();
            // Delta is the previous x minus the current x and is added straight to the strip
            // position. Before the threshold is reached it only counts towards the swipe path and
            // does not move the strip.
            var delta = (_prevPlanePos - planePos);
            _swipePath += delta;
               
            if(_dragging)
                OnDrag(delta);
            else if (Mathf.Abs(_swipePath) >= _swipeThreadhold)
            {
                OnStartDrag();
            }
            _prevPlanePos = CalcPosOnPlane();
        }

        private void OnMouseUp()
        {
            _pressed = false;
            if(_dragging)
                OnEndDrag();
        }

        private void OnDrag(float delta)
        {
            // Lerping by 0.67 towards momentum + 4 * delta is the same as adding 2.68 * delta:
            // starting from 0, a delta of 0.05 gives 0.134.
            _momentum = Mathf.Lerp(_momentum, _momentum  + delta * 4f, 0.67f);
            transform.localPosition += new Vector3(delta, 0, 0);
        }

        private void OnEndDrag()
        {
            _dragging = false;
            
            CalcNextActiveTile();            
        }

        private void OnStartDrag()
        {
            if(!_canBeDragged) return;
            _dragging = true;
        }

        private bool IsOverUi()
        {
            EventSystem current = EventSystem.current;
            if (current != null)
            {
                var pointerEventData = new PointerEventData(current);
                pointerEventData.position = Input.mousePosition;
                List<RaycastResult> hitResults = new List<RaycastResult>();
                current.RaycastAll(pointerEventData, hitResults);
                if (hitResults.Count > 0)
                    return true;
            }

            return false;
        }
        
        private void UpdateDrag()
        {
            // Springs only after release and also resets y to the offset. The snap ends once the
            // strip is within 0.01 of centring the target tile.
            if (!_pressed && _springTrans != null)
            {
                var pos = SpringMath.SpringLerp(transform.localPosition.x, -_springTrans.localPosition.x, 8f,
                    Time.deltaTime);
                transform.localPosition = new Vector3(pos, _offsetY, 0);
                if (Mathf.Abs(transform.localPosition.x + _springTrans.localPosition.x) < 0.01f)
                    _springTrans = null;
            }

            // Momentum is damped every frame, whether or not a drag is active.
            SpringMath.SpringDampen(ref _momentum, 9f, Time.deltaTime);
        }

        void CalcNextActiveTile()
        {
            // Signed square of momentum: 0.5 gives 0.25 and -0.3 gives -0.09, so small flicks
            // barely shift the target while large ones can skip tiles.
            var moment = _momentum * _momentum  * (_momentum > 0 ? 1 : -1);
            var tile = FindNearestTile(transform.transform.localPosition.x + moment);
            ApplyNextActiveTile(tile);
        }

        public void ApplyNextActiveTile(VideoGalleryTile tile)
        {
            // Tiles of another scroll and a null tile, as from an empty list, change nothing.
            if (tile != null && tile.GetComponentInParent<VideoGalleryScroll>() == this)
            {
                App.Instance.SoundPlayer.PlaySound("sfx/map_swipe");
                _springTrans = tile.transform;
                _activeTile = tile;
            }
        }
        
        /// <summary>
        /// Picks the tile whose centred strip position is closest to pos. With tiles at 0, 0.4 and
        /// 0.8 and pos -0.44, the distances are 0.44, 0.04 and 0.36, so the middle tile wins. Ties
        /// keep the earlier tile, and no tiles gives null.
        /// </summary>
        VideoGalleryTile FindNearestTile(float pos)
        {
            float val = float.MaxValue;
            VideoGalleryTile result = null;
            foreach (var tile in _tiles)
            {
                var dist = Mathf.Abs(pos + tile.transform.localPosition.x);
                if (dist < val)
                {
                    val = dist;
                    result = tile;
                }
            }

            return result;
        }

        void UpdateAnimation()
        {
            var parentPosition = transform.transform.localPosition.x;

            var len = _tilesAnimator.length;
            foreach (var tile in _tiles)
            {
                // Clip time is the tile's distance from the centre, clamped to the clip length.
                // The centred tile samples time 0, and a neighbour 0.4 away samples 0.4 when the
                // clip is at least that long.
                var time = Mathf.Abs(parentPosition + tile.transform.localPosition.x);
                time = Mathf.Clamp(time, 0, len );
                _tilesAnimator.SampleAnimation(tile.AnimationTarget, time );

            }
        }

    }
}
