/*
 * Fills the fridge slots with food clones and scrolls the shelf container. CreateFood first gets
 * the slot list from the creator, clears old food, then places one clone per slot. Requested new
 * food types are placed first and the rest are drawn at random from a pool that refills once
 * exhausted. The templates are then destroyed. Swipes and the two scroll buttons move the
 * container four shelves at a time within fixed bounds. A coroutine animates the move and
 * refreshes the hint arrows, and _isScrolling blocks overlapping moves.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dramevio.PreSchool.Model;
using static FeeadingMiniGameScene;

public class FridgeController : MonoBehaviour
{
	[SerializeField] private FeedingGameFridgeCreator _fridgeCreator;

	[SerializeField] private Transform _contentContainer;
	[SerializeField] private AnimationCurve _curve;
	[SerializeField] private List<Transform> _slots;
	[SerializeField] private Animator _scrollUp;
	[SerializeField] private Animator _scrollDown;
	[SerializeField] private GameObject _fridgeCol;


	private System.Action<PickedFood> _submitAction;
	private PandaController _pandaController;
	private bool _isScrolling;
	private int _scrollStep = 4;
	private const float SCROLL_TIME = 0.5f;
	private const float PANDA_EAT_ANIMATION_TIME = 4.75f;

	public Transform GetFridgeContaier 
	{
		get { return _contentContainer; }
	}
	public Vector3 GetFridgeBoundMin
	{
		get { return _fridgeCreator.GetComponent<MeshRenderer>().bounds.min; }
	}

	void Start ()
	{
		// Paired with OnDestroy; removing a freshly built delegate works because delegate equality
		// compares target and method.
		EasyTouch.On_DragEnd += new EasyTouch.DragEndHandler(SwipeEnd);
	}


	void OnDestroy()
	{
		EasyTouch.On_DragEnd -= new EasyTouch.DragEndHandler(SwipeEnd);
	}

	/// <summary>
	/// Side effects on the caller: matched entries are removed from newsTypes, and loadedFood ends
	/// up empty with its objects destroyed.
	/// </summary>
	public List<PickedFood> CreateFood(List<GameObject> loadedFood, List<FoodsSettings.FoodTypes> newsTypes, FeeadingMiniGameScene.BasketType baskeType)
	{
		_fridgeCreator.Init();
		_slots = _fridgeCreator.Slots;

		ClearFridge();
		return CreateAndPlacement(loadedFood, newsTypes, baskeType);
	}

	public void UpdateHints()
	{
		_scrollUp.SetTrigger(CheckMove(-_scrollStep) ? "show" : "hide");
		_scrollDown.SetTrigger(CheckMove(_scrollStep) ? "show" : "hide");
	}

	private List<PickedFood> CreateAndPlacement(List<GameObject> loadedFood, List<FoodsSettings.FoodTypes> newsTypes, FeeadingMiniGameScene.BasketType baskeType)
	{
		var foodOnScreen = new List<PickedFood>();
		List<GameObject> tempObjects = new List<GameObject>(loadedFood); //Делаем копию массива, поскольку мы будем его редактировать (вытаскивать оттуда)
		for (int i = 0; i < _slots.Count; ++i)
		{
			// Refilling the pool lets slots outnumber prefabs. With 3 prefabs and 8 slots, no
			// prefab repeats until all three have been used in the current round.
			if (tempObjects.Count < 1)
			{
				tempObjects = new List<GameObject>(loadedFood);
			}

			GameObject foodGO = GetNextGO(tempObjects, newsTypes);

			tempObjects.Remove(foodGO);

			GameObject tempGO = Instantiate(foodGO);
			// False keeps the prefab's local transform relative to the slot, not its world
			// placement.
			tempGO.transform.SetParent(_slots[i], false);
			var foodController = tempGO.GetComponent<FoodPresetController>();
			// One preset can yield several pickable foods, so the result can be longer than the
			// slot count.
			foodOnScreen.AddRange(foodController.SetPreset(baskeType));
		}

		//Destroy disabled foodObjects
		while (loadedFood.Count > 0)
		{
			// Templates are destroyed only after every slot has been cloned from them.
			Destroy(loadedFood[0]);
			loadedFood.RemoveAt(0);
		}

		return foodOnScreen;
	}

	private GameObject GetNextGO(List<GameObject> tempObjects, List<FoodsSettings.FoodTypes> newsTypes)
	{
		PickedFood pickedFood;
		foreach (var foodGO in tempObjects)
		{
			pickedFood = foodGO.GetComponentInChildren<PickedFood>(true);
			if (pickedFood && newsTypes.Contains(pickedFood.FoodType))
			{
				// Removing the matched type means each requested type claims one slot; a type
				// listed twice claims two.
				newsTypes.Remove(pickedFood.FoodType);
				print("Return new food: "+foodGO.name);
				return foodGO;
			}
		}
		
		// An empty pool, meaning loadedFood was empty, makes this index throw.
		int index = UnityEngine.Random.Range(0, tempObjects.Count);
		print("Retur random food: " + tempObjects[index].name);
		return (tempObjects[index]);
	}

	public void SwipeEnd(Gesture gest)
	{
		// Only swipes longer than 30 on the fridge collider count; a downward swipe (negative y)
		// calls ScrollUp.
		if(!_isScrolling && gest.pickedObject != null && gest.pickedObject == _fridgeCol && gest.swipeLength > 30)
		{
			if(gest.swipeVector.y < 0)
			{
				ScrollUp();
			}
			else
			{
				ScrollDown();
			}
		}
	}

	public void ScrollDown()
	{
		if(!_isScrolling)
		{
			_scrollDown.SetTrigger("tap");
			ScrollFridge(_scrollStep);
		}
	}
	public void ScrollUp()
	{
		if(!_isScrolling)
		{
			_scrollUp.SetTrigger("tap");
			ScrollFridge(-_scrollStep);
		}
	}

	private void ScrollFridge(int shelfs)
	{
		// The range is 1.353 to 1.353 + (slots - 4) × ShelfLength. With 10 slots and a length of
		// 0.5, a move from 4.0 by +4 shelves clamps to 4.353; that is a 0.353 move, under one
		// shelf, so nothing happens.
		float ypos = Mathf.Clamp(_contentContainer.localPosition.y + (shelfs * _fridgeCreator.ShelfLength)
			, 1.353f, 1.353f + (_slots.Count - 4)*_fridgeCreator.ShelfLength);
		Vector3 newPos = new Vector3(_contentContainer.localPosition.x, ypos, _contentContainer.localPosition.z);
		if(Vector3.Distance(_contentContainer.localPosition, newPos) >= _fridgeCreator.ShelfLength)
		{
			StartCoroutine(GoToNewPosition(newPos));
		}
	}

	IEnumerator GoToNewPosition(Vector3 newPos)
	{
		_isScrolling = true;
		Vector3 oldPos = _contentContainer.localPosition;
		int steps = 20;
		// Twenty waits of 0.025 s give about SCROLL_TIME in total; float accumulation can stop
		// short of 1, so the line after the loop snaps to the exact target.
		for (float i = 0; i < 1; i += 1f / steps)
		{
			float step = _curve.Evaluate(i);
			_contentContainer.localPosition = Vector3.Lerp(oldPos, newPos, step);
			yield return new WaitForSeconds(SCROLL_TIME / steps);
		}
		_contentContainer.localPosition = newPos;
		UpdateHints();

		_isScrolling = false;
	}

	/// <summary>
	/// Repeats ScrollFridge's clamp without moving, telling UpdateHints whether at least a full
	/// shelf of travel remains.
	/// </summary>
	private bool CheckMove(int lenght)
	{
		float ypos = Mathf.Clamp(_contentContainer.localPosition.y + (lenght * _fridgeCreator.ShelfLength)
			, 1.353f, 1.353f + (_slots.Count - 4) * _fridgeCreator.ShelfLength);
		Vector3 newPos = new Vector3(_contentContainer.localPosition.x, ypos, _contentContainer.localPosition.z);
		return Vector3.Distance(_contentContainer.localPosition, newPos) >= _fridgeCreator.ShelfLength;
	}

	private void ClearFridge()
	{
		foreach (var slot in _slots)
		{
			// Without includeInactive only active food is found; Destroy is deferred, so old and
			// new food coexist until the frame ends.
			var foods = slot.GetComponentsInChildren<PickedFood>();
			foreach(var food in foods)
			{
				if (food != null)
				{
					Destroy(food.gameObject);
				}
			}
		}
	}
}
