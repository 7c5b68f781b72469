/*
 * Drives the visuals of a combat mini-game. A player character and an enemy stand on islands, and
 * each word ends with a dragon shot whose power reflects the result. Moving on shifts the player,
 * the camera and the enemy one island distance toward negative x. Init must run before any
 * success, because it builds the row of egg icons that successes unlock in order. During the
 * camera's move, a callback checks whether the island has left the view; if it has, the same
 * island object is re-parented to the next placeholder and recoloured along with the monster.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Dramevio.PreSchool
{
	public class MagicCombatController : MonoBehaviour
	{
		[SerializeField]
		private Transform _playerParent;
		[SerializeField]
		private Transform _enemyParent;
		[SerializeField]
		private Animator _introAnimator;
		[SerializeField]
		private Animator _playerCharacterAnimator;
		[SerializeField]
		private Animator _enemyCharacterAnimator;
		[SerializeField]
		private Tappable _nextWordButton;
		[SerializeField]
		private float _distanceBetweenIslands;
		[SerializeField]
		private Transform[] _islandPlaceholders;
		[SerializeField]
		private Transform _islandObject;
		[SerializeField]
		private Animator _dragonFireAnimator;
		[SerializeField]
		private BezierCurveMove _cameraMoveCurve;
		[SerializeField]
		private Camera _gameCamera;
		[SerializeField]
		private IslandsColors[] _islandsColors;
		[SerializeField]
		private Renderer _monsterRenderer;
		[SerializeField]
		private Color[] _monsterColors;
		[SerializeField]
		private RectTransform _eggsParent;
		[SerializeField]
		private Image _eggImage;
		[SerializeField]
		private Sprite _unlockedEggSprite;
		/// <summary>
		/// Curve component on the player parent, fetched in Init.
		/// </summary>
		private BezierCurveMove _playerMoveCurve;
		/// <summary>
		/// Island bounds captured when a move starts. The frustum test uses these, not live bounds.
		/// </summary>
		private Bounds _islandBounds;
		/// <summary>
		/// Set when a move starts and cleared once the island is relocated, so relocation happens
		/// at most once per move.
		/// </summary>
		private bool _needMoveIsland;
		/// <summary>
		/// Shared index into the placeholders, the island colour sets and the monster colours.
		/// </summary>
		private int _currentIslandPlaceholderIndex;
		private Image[] _eggImages;
		/// <summary>
		/// Next egg to unlock.
		/// </summary>
		private int _eggIndex;

		public Vector3 PlayerCharacterPosition => _playerCharacterAnimator.transform.GetTotalBoundsByRenderers(false).center;

		/// <summary>
		/// wordsCount must be at least 1, because slot 0 is the scene's own egg image. The other
		/// slots are clones under the same parent, with scale reset to one and z set to zero. The
		/// eggs parent is then moved under the canvas from LocalUIObjects.
		/// </summary>
		public void Init(int wordsCount)
		{
			_playerMoveCurve = _playerParent.GetComponent<BezierCurveMove>();
			_eggImages = new Image[wordsCount];
			_eggImages[0] = _eggImage;

			for (int i = 1; i < wordsCount; i++)
			{
				_eggImages[i] = Instantiate(_eggImage);
				_eggImages[i].rectTransform.SetParent(_eggImage.transform.parent);
				_eggImages[i].transform.localScale = Vector3.one;
				var localPosition = _eggImages[i].rectTransform.anchoredPosition3D;
				localPosition.z = 0;
				_eggImages[i].rectTransform.anchoredPosition3D = localPosition;
			}

			var canvas = LocalUIObjects.Instance.GetComponentInChildren<Canvas>();
			_eggsParent.SetParent(canvas.rectTransform());
			_eggsParent.gameObject.SetActive(true);
		}

		/// <summary>
		/// After the optional intro, the island goes to placeholder 0. The player, the camera and
		/// the enemy each shift one island distance toward negative x.
		/// </summary>
		public IEnumerator PlayIntro(bool skipIntro)
		{
			if (!skipIntro)
			{
				yield return _introAnimator.SetTriggerAndWait("intro_start", "intro_exit");
				yield return new WaitForEndOfFrame();
			}

			DisableIntroAnimator();
			PositionIsland(_islandObject, _islandPlaceholders[0]);
			_playerParent.position -= new Vector3(_distanceBetweenIslands, 0f);
			_cameraMoveCurve.transform.position -= new Vector3(_distanceBetweenIslands, 0f);
			_enemyParent.position -= new Vector3(_distanceBetweenIslands, 0f);
		}

		public void DisableIntroAnimator()
		{
			_introAnimator.enabled = false;
			_playerCharacterAnimator.enabled = true;
			_enemyCharacterAnimator.enabled = true;
		}

		/// <summary>
		/// Shot power is 3 for excellent, 2 for normal and 1 for a fail.
		/// </summary>
		public IEnumerator PlaySuccessExcellent()
		{
			_dragonFireAnimator.SetInteger("shot_power", 3);
			_dragonFireAnimator.SetTrigger("shot");
			yield return PlaySuccess();
		}

		public IEnumerator PlaySuccessNormal()
		{
			_dragonFireAnimator.SetInteger("shot_power", 2);
			_dragonFireAnimator.SetTrigger("shot");
			yield return PlaySuccess();
		}

		public IEnumerator PlayFail()
		{
			_dragonFireAnimator.SetInteger("shot_power", 1);
			_dragonFireAnimator.SetTrigger("shot");
			_playerCharacterAnimator.SetTrigger("shot");
			_playerCharacterAnimator.SetTrigger("idle");
			yield return _enemyCharacterAnimator.SetTriggerAndWait("win", "attack_end");
		}

    /// <summary>
    /// The next-word button is visible only while waiting for its tap.
    /// </summary>
    public IEnumerator WaitForInteraction()
    {
      _nextWordButton.gameObject.SetActive(true);
      yield return new WaitForTappableClick(new Tappable[] { _nextWordButton }, true);
      _nextWordButton.gameObject.SetActive(false);
    }

		public IEnumerator ShowGameWin()
		{
			_enemyCharacterAnimator.SetTrigger("final_die");
			yield return _playerCharacterAnimator.SetTriggerAndWait("final_win", "final_win_exit");
		}

		/// <summary>
		/// The player and camera moves are started without waiting. This coroutine waits only for
		/// the enemy's respawn animation, then moves the enemy by the same distance. The camera
		/// move gets TryUpdateIslandPosition as its callback.
		/// </summary>
		public IEnumerator PlayMoveToNextWord()
		{
			_playerCharacterAnimator.SetTrigger("fly");
			_needMoveIsland = true;
			_islandBounds = _islandObject.GetTotalBoundsByRenderers(true);
			StartCoroutine(_playerMoveCurve.StartMove(_playerParent, _playerParent.position, _playerParent.position - new Vector3(_distanceBetweenIslands, 0), null, null));
			StartCoroutine(_cameraMoveCurve.StartMove(_cameraMoveCurve.transform, _cameraMoveCurve.transform.position, _cameraMoveCurve.transform.position - new Vector3(_distanceBetweenIslands, 0), null, TryUpdateIslandPosition));
			yield return _enemyCharacterAnimator.SetTriggerAndWait("respawn", "respawn_exit");
			_enemyParent.position -= new Vector3(_distanceBetweenIslands, 0f);
		}

		public IEnumerator ShowGameLose()
		{
			yield return null;
		}

		/// <summary>
		/// The enemy wins the exchange, the player plays its final death, the enemy plays its final
		/// win, and then the same move as after a success follows.
		/// </summary>
		public IEnumerator FailAndMoveToNextWord()
		{
			_dragonFireAnimator.SetInteger("shot_power", 1);
			_dragonFireAnimator.SetTrigger("shot");
			_playerCharacterAnimator.SetTrigger("shot");
			yield return _enemyCharacterAnimator.SetTriggerAndWait("win", "attack_end");

			_playerCharacterAnimator.SetTrigger("final_die");
			yield return _enemyCharacterAnimator.SetTriggerAndWait("final_win", "final_win_exit");
			yield return PlayMoveToNextWord();
		}

		/// <summary>
		/// Each success unlocks the next egg in order, so this may run at most wordsCount times
		/// after Init.
		/// </summary>
		private IEnumerator PlaySuccess()
		{
			_eggImages[_eggIndex].sprite = _unlockedEggSprite;
			_eggIndex++;

			_playerCharacterAnimator.SetTrigger("shot");
			yield return _enemyCharacterAnimator.SetTriggerAndWait("final_die", "final_die_exit");
		}

		/// <summary>
		/// The index must be valid for _monsterColors. Island colour sets are applied only while
		/// the index is within _islandsColors.
		/// </summary>
		private void PositionIsland(Transform islandObject, Transform placeholderObject)
		{
			islandObject.parent = placeholderObject;
			islandObject.localPosition = Vector3.zero;
			islandObject.localRotation = Quaternion.identity;

			if (_currentIslandPlaceholderIndex < _islandsColors.Length)
			{
				foreach (var colorSetup in _islandsColors[_currentIslandPlaceholderIndex].ColorSetups)
				{
					colorSetup.Renderer.material.color = colorSetup.Color;
				}
			}

			_monsterRenderer.material.color = _monsterColors[_currentIslandPlaceholderIndex];
		}

		/// <summary>
		/// Once the captured bounds no longer intersect the camera frustum, the index advances and
		/// the island moves to the next placeholder.
		/// </summary>
		private void TryUpdateIslandPosition()
		{
			if (!_needMoveIsland)
				return;

			var planes = GeometryUtility.CalculateFrustumPlanes(_gameCamera);
			bool intersectsFrustrum = GeometryUtility.TestPlanesAABB(planes, _islandBounds);

			if (!intersectsFrustrum)
			{
				_currentIslandPlaceholderIndex++;
				PositionIsland(_islandObject, _islandPlaceholders[_currentIslandPlaceholderIndex]);
				_needMoveIsland = false;
			}
		}

		/// <summary>
		/// Inspector data: pairs of renderer and colour, grouped per island.
		/// </summary>
		[Serializable]
		private class ColorSetup
		{
			public Color Color;
			public MeshRenderer Renderer;
		}

		[Serializable]
		private class IslandsColors
		{
			public ColorSetup[] ColorSetups;
		}
	}
}
