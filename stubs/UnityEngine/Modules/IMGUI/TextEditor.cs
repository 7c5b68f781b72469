// Stand-in for UnityEngine.TextEditor (Unity engine): the editing state of an immediate-mode text field.
namespace UnityEngine
{
	public class TextEditor
	{
		public string text { get; set; } = "";
		public int cursorIndex { get; set; }
		public int selectIndex { get; set; }

		public void MoveLineEnd()
		{
			cursorIndex = selectIndex = text == null ? 0 : text.Length;
		}
	}
}
