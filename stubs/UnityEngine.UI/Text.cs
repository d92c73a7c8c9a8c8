// Stand-in for UnityEngine.UI.Text: a label; its preferred height is measured by wrapping words in the rect's width.
using System;
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		// Plain metrics of the default UI font: a glyph is about half an em wide, a line 1.15 em tall.
		private const float GlyphWidth = 0.5f;
		private const float LineHeight = 1.15f;

		[SerializeField] private string m_Text = "";
		[SerializeField] private int m_FontSize = 14;
		[SerializeField] private TextAnchor m_Alignment;  // 0 is UpperLeft, as in Unity

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		public int fontSize
		{
			get { return m_FontSize; }
			set { m_FontSize = value; }
		}

		public TextAnchor alignment
		{
			get { return m_Alignment; }
			set { m_Alignment = value; }
		}

		public float preferredHeight
		{
			get
			{
				if (m_Text.Length == 0)
					return 0f;
				string plain = Regex.Replace(m_Text, "<[^>]*>", "");
				float width = rectTransform.sizeDelta.x;
				int perLine = width > 0f ? Math.Max(1, (int)(width / (m_FontSize * GlyphWidth))) : int.MaxValue;
				int lines = 0;
				foreach (string paragraph in plain.Split('\n'))
					lines += WrappedLines(paragraph, perLine);
				return lines * m_FontSize * LineHeight;
			}
		}

		private static int WrappedLines(string paragraph, int perLine)
		{
			int lines = 1;
			int used = 0;
			foreach (string word in paragraph.Split(' '))
			{
				int need = used == 0 ? word.Length : used + 1 + word.Length;
				if (need <= perLine)
				{
					used = need;
					continue;
				}
				if (used > 0)
					lines++;
				// A word longer than a line breaks across lines.
				lines += (word.Length - 1) / perLine;
				used = word.Length - (word.Length - 1) / perLine * perLine;
			}
			return lines;
		}
	}
}
