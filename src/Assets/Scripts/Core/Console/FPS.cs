/*
 * Counts frames over windows of just over one second and, while enabled, draws the last window's
 * count in red at the top-left with a dpi-scaled font.
 */
using UnityEngine;
 
public class FPS : MonoBehaviour
{
	private float _currentTime;
	private int _frameCount;
	private int _currentFps;

	private float _inch; //inches
	private float _fontSize;

	private void Awake ()
	{
		_inch = Screen.dpi;
		_fontSize = (int)_inch / 5f;
	}

	private void Update()
    {
	    if (!enabled)
	    {
		    return;
	    }
	    _currentTime += Time.deltaTime;
        if (_currentTime > 1)
        {
        	// The frame that crosses the second is counted into the new window, because the
        	// counter is incremented after the reset.
        	_currentFps = _frameCount;
            _currentTime = 0f;
            _frameCount = 0;
        }
        _frameCount += 1;
    }

    private void OnGUI()
    {
	    if (enabled)
	    {
		    GUILayout.BeginArea(new Rect(10, 10, _inch, _inch));
		    GUIStyle text = new GUIStyle { normal = { textColor = Color.red }, fontSize = (int)_fontSize };
		    GUILayout.Label(_currentFps.ToString(), text);
		    GUILayout.EndArea();
	    }
    }
}
