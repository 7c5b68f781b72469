/*
 * Lays out one tile per distinct unlocked reward of a type in a horizontal row, lets the user
 * swipe the row, and snaps it to a tile. Init builds the tiles and picks the first active tile;
 * Update then runs input, drag and animation each frame. A press records a pointer x on a plane
 * through the tiles. Past a threshold the row follows the pointer and builds momentum. On release,
 * momentum projects a landing point and the nearest tile becomes the spring target that UpdateDrag
 * eases toward. The row's x is the negative of the centred tile's local x.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Dramevio.Core;
using Dramevio.PreSchool.UI;
using Dramevio.Common.Localization;

namespace Dramevio.PreSchool
{
    public class RewardsGalleryScroll : MonoBehaviour
    {
        [SerializeField]
        private RewardsGalleryTile _tilePrefab;
        [SerializeField]
        private float _offsetY = -0.13f;
        [SerializeField]
        private Camera _camera;
        [SerializeField]
        private AnimationClip _tilesAnimator;

        /// <summary>
        /// Tiles in creation order; an index into this list is the id used by SetActiveTile and
        /// saved to PlayerPrefs on tap.
        /// </summary>
        private readonly List<RewardsGalleryTile> _tiles = new List<RewardsGalleryTile>();
        private bool _inputBlocked;
        private Plane _dragPlane;
        private float _momentum;
        private bool _pressed;
        private bool _canBeDragged;
        private bool _dragging;
        private float _prevPlanePos;

        /// <summary>
        /// Tile the row eases toward after release; null when no snap is running, and cleared on
        /// press so a new press halts the snap.
        /// </summary>
        private Transform _springTrans;
        private float _swipePath;
        /// <summary>
        /// Absolute accumulated plane distance a press must travel before dragging may start.
        /// </summary>
        private float _swipeThreadhold = 0.2f;

        private const float MomentumAmount = 400;
        private const float SpringStrength = 8;
        /// <summary>
        /// Horizontal local spacing between tiles: tile i sits at x = 0.4 * i, so tile 3 is at 1.2.
        /// </summary>
        private const float TilesOffset = 0.4f;

        private RewardsGalleryTile _activeTile;

        System.Action<RewardsGalleryTile> _onTileClick;

        public bool BlockInput
        {
            get
            {
                return _inputBlocked;
            }

            // Setting either value also drops any press or drag in progress, so a drag cannot
            // resume after unblocking; momentum and the spring target are left as they are.
            set
            {
                _inputBlocked = value;
                _pressed = false;
                _dragging = false;
            }
        }

        private string LastClickedTileParamName
        {
            get
            {
                // The key combines the gallery object's name and the user ID, so each gallery and
                // each account remembers its own last tile.
                return "last_clicked_tile" + this.gameObject.name+AppSettings.Instance.AuthSettings.UserID;
            }
        }

        public void Init<T>(UnlockableReward rewardFocus, bool showUnlock, System.Action<RewardsGalleryTile> onClick) where T : UnlockableReward
        {
            // Keeps the first reward for each Content value. That kept reward stays new only if
            // every reward sharing its Content is new; for example, two rewards with the same
            // Content where one is not new leave the kept one not new.
            List<T> unlockedRewards = UnlockableRewards.Instance.GetUnlockedReward<T>().ToList<T>();
            List<T> data = new List<T>();
            foreach (var reward in unlockedRewards)
            {
                if(data.All(d=>d.Content != reward.Content))
                {
                    var duplicate = reward;
                    foreach (var dup in unlockedRewards)
                    {
                        if (dup.Content == duplicate.Content)
                        {
                            duplicate.SetRewardIsNew(duplicate.IsNew && dup.IsNew, forceUpdate: true);                               
                        }
                    }
                    data.Add(duplicate);
                }
            }

            // Only clones are shown; each one is activated in the loop below.
            _tilePrefab.gameObject.SetActive(false);

            _onTileClick = onClick;

            // Loads each distinct atlas once, then matches tiles to sprites by name; a name with
            // no match gives null, and ApplyData then leaves the thumbnail untouched.
            var resPath = new List<string>();
            foreach (var item in data)
            {
                if (!resPath.Contains(item.ThumbnailSpriteAtlas))
                    resPath.Add(item.ThumbnailSpriteAtlas);
            }
            var sprites = new List<Sprite>();
            foreach (var path in resPath)
            {
                sprites.AddRange(Resources.LoadAll<Sprite>(path));
            }

            for (int i = 0; i < data.Count; ++i) {
                RewardsGalleryTile tile = Instantiate(_tilePrefab);
                tile.transform.parent = transform;
                tile.transform.localPosition = Vector3.zero + new Vector3(TilesOffset * i, 0f, 0f);
                tile.transform.localScale = Vector3.one;
                tile.transform.localRotation = Quaternion.identity;
                tile.gameObject.SetActive(true);
                // Every tile reports to this scroll's OnTileClick, which decides whether to snap
                // or to pass the tile to the caller's callback.
                tile.ApplyData(data[i], sprites.Find(x => x.name == data[i].ThumbnailSpriteName), OnTileClick);
                _tiles.Add(tile);
            }

            // Plane with normal +Z, offset by the camera-to-prefab z gap; CalcPosOnPlane casts
            // pointer rays onto it.
            _dragPlane = new Plane(Vector3.forward, _camera.transform.position.z - _tilePrefab.transform.position.z);

            // Defaults to tile 0 when there is neither a focus of type T nor a last unlock.
            int lastClickTileId = 0;
            T reward_t = rewardFocus as T;
            if (reward_t != null)
            {
                //активируем тайл который является focus
                lastClickTileId = UnlockableRewards.Instance.NumberOfReward(reward_t);
            }
            else
            {
                //активируем тайл последний разлоченный тайл в конкретной группе
                var reward_closest = UnlockableRewards.Instance.GetLastUnlock<T>();
                if(reward_closest != null)
                    lastClickTileId = UnlockableRewards.Instance.NumberOfReward(reward_closest);
                showUnlock = false;
                //тайл последнего нажатого пользователем.
                lastClickTileId = PlayerPrefs.GetInt(this.LastClickedTileParamName, lastClickTileId);
                PlayerPrefs.DeleteKey(this.LastClickedTileParamName);
            }
            print("Last unlock element in " + _tiles[0].Data.GetType().ToString() + ": " + lastClickTileId);

            SetActiveTile(lastClickTileId, showUnlock);
        }

        public void OnTileClick(RewardsGalleryTile tile)
        {
            // Ignores tiles that belong to another gallery.
            if(tile.GetComponentInParent<RewardsGalleryScroll>() != this)
            {
                return;
            }
            // A tap on a non-active tile only snaps to it. A tap on the active tile opens it if
            // unlocked or plays the locked feedback, and in both cases saves its index for the
            // next Init.
            if (tile == _activeTile)
            {
                if (_onTileClick != null && tile.Data.Unlocked)
                {
                    _onTileClick(tile);
                }
                else if (!tile.Data.Unlocked)
                {
                    UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/map_tap_locked_topic");
                    tile.ContainerAnimation.SetTrigger("tap");
                }
                PlayerPrefs.SetInt(this.LastClickedTileParamName, _tiles.IndexOf(tile));
            }
            else
            {
                ApplyNextActiveTile(tile);
            }
        }

        /// <summary>
        /// Jumps at once, with no spring: the row shifts so the chosen tile sits at x = 0, e.g. id
        /// 2 puts the row at x = -0.8. Ids at or past the tile count are ignored. Unlock is only
        /// queued and plays on the tile's next OnEnable.
        /// </summary>
        public void SetActiveTile(int id, bool showUnlock)
        {
            if (id >= _tiles.Count)
            {
                return;
            }
            _activeTile = _tiles[id];
            transform.localPosition = new Vector3(-_tiles[id].transform.localPosition.x, _offsetY, 0);
            if (showUnlock)
            {
                _activeTile.PlayUnlock();
            }
        }

        public void Update()
        {
            // Input runs first so the spring and the animation sampling see this frame's press and
            // drag state.
            UpdateInput();
            UpdateDrag();
            UpdateAnimation();
        }

        private void UpdateInput()
        {
            if (BlockInput)
            {
                return;
            }

            if (Input.GetMouseButtonDown(0))
            {                
                OnMouseDown();
            }
            else if (Input.GetMouseButton(0))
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
            // A press that starts over UI never drags, but it still counts as pressed and stops
            // the spring.
            _canBeDragged = !IsOverUi();
            _pressed = true;
            _momentum = 0;
            _swipePath = 0;
            _prevPlanePos = CalcPosOnPlane();
            _springTrans = null;
        }

        /// <summary>
        /// Returns the world x where the pointer ray meets the drag plane, or 0 if it misses.
        /// </summary>
        private float CalcPosOnPlane()
        {
            Ray ray = _camera.ScreenPointToRay(Input.mousePosition);
            float dist = 0f;
            if (_dragPlane.Raycast(ray, out dist))
            {
                return ray.GetPoint(dist).x;
            }

            return 0;
        }

        private void OnMouse()
        {
            float posPlane = CalcPosOnPlane();
            // delta is the previous x minus the current x and is added straight to the row's x
            // while dragging.
            float delta = _prevPlanePos - posPlane;
            _swipePath += delta;
            if (_dragging)
            {
                OnDrag(delta);
            }
            else if (Mathf.Abs(_swipePath) >= _swipeThreadhold)
            {
                OnStartDrag();
            }

            _prevPlanePos = CalcPosOnPlane();
        }

        private void OnMouseUp()
        {
            _pressed = false;
            if (_dragging)
            {
                OnEndDrag();
            }
        }

        private void OnDrag(float delta)
        {
            // Lerp with t 0.67 gives momentum + 0.67 * delta * 4; for example, delta 0.1 from
            // momentum 0 gives 0.268.
            _momentum = Mathf.Lerp(_momentum, _momentum + delta * (SpringStrength / 2), 0.67f);
            transform.localPosition += new Vector3(delta, 0f, 0f);
        }

        private void OnEndDrag()
        {
            _dragging = false;
            CalcNextActiveTile();
        }

        private void OnStartDrag()
        {
            if (_canBeDragged)
                _dragging = true;
        }

        private bool IsOverUi()
        {
            EventSystem cur = EventSystem.current;
            if (cur != null)
            {
                PointerEventData pointer = new PointerEventData(cur);
                pointer.position = Input.mousePosition;

                var hits = new List<RaycastResult>();
                cur.RaycastAll(pointer, hits);

                if (hits.Count > 0)
                {
                    return true;
                }
            }

            return false;
        }

        private void UpdateDrag()
        {

            // Snaps only after release, easing x toward -target.x and resetting y to _offsetY; the
            // target is dropped within 0.01 so the snap ends.
            if (!_pressed && _springTrans != null)
            {                
                var x = SpringMath.SpringLerp(transform.localPosition.x, -_springTrans.localPosition.x, SpringStrength, Time.deltaTime);
                transform.localPosition = new Vector3(x, _offsetY, 0f);
                if (Mathf.Abs(transform.localPosition.x + _springTrans.localPosition.x) < 0.01f)
                {
                    _springTrans = null;                    
                }
            }

            // Momentum decays every frame, pressed or not.
            SpringMath.SpringDampen(ref _momentum, 9f, Time.deltaTime);
        }

        private void CalcNextActiveTile()
        {
            // Squares the momentum but keeps its sign, so light flicks barely shift the landing
            // point while strong ones reach further: 0.5 projects 0.25, -1 projects -1.
            var moment = _momentum * _momentum * (_momentum > 0 ? 1 : -1);
            // Example: row at -0.5 with no momentum picks the tile at 0.4 (distance 0.1) over the
            // one at 0.8 (0.3).
            var nearestActiveTile = FindNearestTile(transform.transform.localPosition.x + moment);
            ApplyNextActiveTile(nearestActiveTile);
        }

        /// <summary>
        /// Sets the active tile at once but does not move the row; UpdateDrag eases toward the new
        /// spring target once nothing is pressed.
        /// </summary>
        public void ApplyNextActiveTile(RewardsGalleryTile tile)
        {
            if (tile != null && tile.GetComponentInParent<RewardsGalleryScroll>() == this)
            {
                UnitySingleton<App>.Instance.SoundPlayer.PlaySound("sfx/map_swipe");
                _springTrans = tile.transform;
                _activeTile = tile;
            }
        }

        /// <summary>
        /// Returns null only with no tiles; on a tie the earlier tile is kept.
        /// </summary>
        private RewardsGalleryTile FindNearestTile(float pos)
        {
            var curDist = float.MaxValue;
            RewardsGalleryTile nearTile = null;
            foreach (var tile in _tiles)
            {
                var dist = Mathf.Abs(pos + tile.transform.localPosition.x);
                if (dist < curDist)
                {
                    curDist = dist;
                    nearTile = tile;
                }
            }

            return nearTile;
        }

        /// <summary>
        /// Samples the clip on each tile at a time equal to its distance from centre, clamped to
        /// the clip length, so the centred tile shows time 0 and farther tiles later times.
        /// </summary>
        private void UpdateAnimation()
        {
            var pos = transform.localPosition.x;
            var duration = _tilesAnimator.length;
            foreach (var tile in _tiles)
            {
                var position = Mathf.Abs(pos + tile.transform.localPosition.x);
                position = Mathf.Clamp(position, 0, duration);
                _tilesAnimator.SampleAnimation(tile.AnimationTarget, position);
            }
        }
    }
}
