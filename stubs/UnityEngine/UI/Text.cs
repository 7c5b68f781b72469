// Stand-in for UnityEngine.UI.Text (Unity engine): a text graphic; text and font settings kept as state, preferred size estimated from the text and font size.
using System;
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
	public class Text : MaskableGraphic, ILayoutElement
	{
		// No font metrics here: an average glyph is taken as half the font size wide, a line as 1.15 font sizes high.
		private const float GlyphWidthPerFontSize = 0.5f;
		private const float LineHeightPerFontSize = 1.15f;

		private static readonly Regex s_RichTextTags = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>", RegexOptions.IgnoreCase);

		[SerializeField] private Font m_Font;
		[SerializeField] private int m_FontSize = 14;
		[SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
		[SerializeField] private bool m_RichText = true;
		[SerializeField] private bool m_BestFit;
		[SerializeField] private int m_MinSize = 10;
		[SerializeField] private int m_MaxSize = 40;
		[SerializeField] private float m_LineSpacing = 1.0f;
		[SerializeField] protected string m_Text = String.Empty;

		private static Font s_DefaultFont;

		// Unity's built-in Arial, which a Text made in the editor starts with.
		private static Font DefaultFont
		{
			get
			{
				if (s_DefaultFont == null)
					s_DefaultFont = new Font("Arial");
				return s_DefaultFont;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			if (m_Font == null)
				m_Font = DefaultFont;
		}

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				if (String.IsNullOrEmpty(value))
				{
					if (String.IsNullOrEmpty(m_Text))
						return;
					m_Text = "";
					SetVerticesDirty();
				}
				else if (m_Text != value)
				{
					m_Text = value;
					SetVerticesDirty();
					SetLayoutDirty();
				}
			}
		}

		public Font font
		{
			get { return m_Font; }
			set
			{
				if (m_Font == value)
					return;
				m_Font = value;
				SetAllDirty();
			}
		}

		public int fontSize
		{
			get { return m_FontSize; }
			set { m_FontSize = value; SetAllDirty(); }
		}

		public TextAnchor alignment
		{
			get { return m_Alignment; }
			set { m_Alignment = value; SetVerticesDirty(); }
		}

		public bool supportRichText
		{
			get { return m_RichText; }
			set { m_RichText = value; SetAllDirty(); }
		}

		public bool resizeTextForBestFit
		{
			get { return m_BestFit; }
			set { m_BestFit = value; SetAllDirty(); }
		}

		public int resizeTextMinSize
		{
			get { return m_MinSize; }
			set { m_MinSize = value; SetAllDirty(); }
		}

		public int resizeTextMaxSize
		{
			get { return m_MaxSize; }
			set { m_MaxSize = value; SetAllDirty(); }
		}

		public float lineSpacing
		{
			get { return m_LineSpacing; }
			set { m_LineSpacing = value; SetAllDirty(); }
		}

		public float pixelsPerUnit
		{
			get
			{
				Canvas c = canvas;
				return c != null ? c.scaleFactor : 1f;
			}
		}

		public override Texture mainTexture
		{
			get { return null; }
		}

		public virtual void CalculateLayoutInputHorizontal()
		{
		}

		public virtual void CalculateLayoutInputVertical()
		{
		}

		public virtual float minWidth { get { return 0; } }

		// Width of the longest line, unwrapped.
		public virtual float preferredWidth
		{
			get
			{
				float widest = 0f;
				foreach (string line in VisibleText().Split('\n'))
					widest = Math.Max(widest, LineWidth(line));
				return widest;
			}
		}

		public virtual float flexibleWidth { get { return -1; } }

		public virtual float minHeight { get { return 0; } }

		// Height of the lines, wrapped at the element's width when it has one.
		public virtual float preferredHeight
		{
			get
			{
				string visible = VisibleText();
				if (visible.Length == 0)
					return 0f;
				RectTransform rt = rectTransform;
				float width = rt != null ? rt.rect.width : 0f;
				int lines = 0;
				foreach (string line in visible.Split('\n'))
				{
					float w = LineWidth(line);
					lines += width > 0f && w > width ? (int)Math.Ceiling(w / width) : 1;
				}
				return lines * m_FontSize * LineHeightPerFontSize * m_LineSpacing;
			}
		}

		public virtual float flexibleHeight { get { return -1; } }

		public virtual int layoutPriority { get { return 0; } }

		private string VisibleText()
		{
			string t = m_Text ?? "";
			return m_RichText ? s_RichTextTags.Replace(t, "") : t;
		}

		private float LineWidth(string line)
		{
			return line.TrimEnd('\r').Length * m_FontSize * GlyphWidthPerFontSize;
		}
	}
}
