/*
 * Tracks how many of a row of ball images count as shown, and hands back the RectTransforms of
 * balls entering or leaving that count while leaving their activation to the caller; only SetBalls
 * toggles the images directly.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BallsContainer : MonoBehaviour {

    [SerializeField]
    private List<Image> _balls;
	private int _showedBalls;

    public int VisibleBalls {
        get {
            return _showedBalls;
        }
    }

    private void FindAllBalls() {
        var images = GetComponentsInChildren<Image>().ToList();
        // Sorting by world x makes the list index run left to right.
        _balls = images.OrderBy(q => q.rectTransform.position.x).ToList();
    }

    public void SetBalls(int count) {
        _showedBalls = count;
        ShowBalls();
    }

    public List<RectTransform> AddBalls(int count) {
        var balls = new List<RectTransform>();
        // With 3 shown and 4 balls, AddBalls(2) returns only index 3, yet the counter still rises
        // by 2 to 5.
        for (var i = _showedBalls; i < _showedBalls + count && i < _balls.Count; i++) {
            balls.Add(_balls[i].rectTransform);
        }

        _showedBalls += count;

        return balls;
    }

    public List<RectTransform> RemoveBalls(int count) {
        var balls = new List<RectTransform>();

        // Walks down from the last shown index, skips indexes past the list end, and the counter
        // drops by the full count.
        for (var i = _showedBalls - 1; i >= _showedBalls - count && i >= 0; i--) {
            if (i < _balls.Count) {
                balls.Add(_balls[i].rectTransform);
            }
        }

        _showedBalls -= count;

        return balls;
    }

    private void ShowBalls() {
        var num = 0;
        foreach (var image in _balls) {
            image.gameObject.SetActive(num < _showedBalls);
            num++;
        }
    }
}
