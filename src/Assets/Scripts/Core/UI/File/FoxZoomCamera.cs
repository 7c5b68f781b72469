/*
 * Renders the attached camera into a render texture loaded from Resources.
 */
using UnityEngine; 
 
public class FoxZoomCamera: MonoBehaviour
{
	private void Start()
	{
		GetComponent<Camera>().targetTexture = Resources.Load("Fox/fox_render_tex") as RenderTexture;
	}
}
