/*
 * Fills a topic prefab's lesson icon sprites and keeps only the number child that matches the
 * topic's number.
 */
using System.Collections.Generic;
using UnityEngine;

public class TopicPrefabController : MonoBehaviour {

	[SerializeField] private List<SpriteRenderer> _lessonIcons;
	[SerializeField] private GameObject _numberContainer;

	public void InitTopicGameObject(int number, List<Sprite> icons)
	{
		SetAllIcons(icons);
		SetNumber (number);
	}

	public void SetAllIcons(List<Sprite> icons)
	{
		// The counts must match exactly; otherwise an error is logged and no sprite changes.
		if (icons.Count != _lessonIcons.Count) 
		{
			Debug.LogError("Icon count not equal");
			return;
		}

		for (int i = 0; i < _lessonIcons.Count; i++)
		{
			_lessonIcons [i].sprite = icons [i];
		}
	}

	public void SetLessonIcon(int number, Sprite icon)
	{
		// number is 1-based, so 1 sets the first icon.
		_lessonIcons [number - 1].sprite = icon;
	}

	public void SetNumber(int number)
	{
		// Children are collected before destroying, so removals do not shift the indices being
		// read. With number 3, only a child named "3" remains; a later call with another number
		// leaves none.
		List<GameObject> childNumbers = new List<GameObject> ();

		for (int i = 0; i < _numberContainer.transform.childCount; i++)
		{
			childNumbers.Add (_numberContainer.transform.GetChild (i).gameObject);
		}

		for (int i = 0; i < childNumbers.Count; i++)
		{
			if (childNumbers [i].name != number.ToString ())
			{
				DestroyImmediate (childNumbers [i]);
			}
		}
	}
}
