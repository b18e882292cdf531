// Stand-in for the Unity engine (UnityEngine.UI.Text): written from the callers in src/, not Unity's code.
// No font rendering: a plain monospace model. A character is fontSize*0.5 wide (ASCII) or fontSize wide
// (other), a line is fontSize*1.2*lineSpacing high; lines break at '\n' only. The mesh is one quad per
// visible character.
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public partial class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";
		[SerializeField] Font m_Font;
		[SerializeField] int m_FontSize = 14;
		[SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;
		[SerializeField] float m_LineSpacing = 1f;
		TextGenerator m_Generator;

		public Text() { m_Color = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f); }

		public virtual string text
		{
			get { return m_Text; }
			set { value = value ?? ""; if (m_Text == value) return; m_Text = value; SetVerticesDirty(); }
		}
		public Font font { get { return m_Font; } set { if (m_Font == value) return; m_Font = value; SetAllDirty(); } }
		public int fontSize { get { return m_FontSize; } set { if (m_FontSize == value) return; m_FontSize = value; SetVerticesDirty(); } }
		public TextAnchor alignment { get { return m_Alignment; } set { if (m_Alignment == value) return; m_Alignment = value; SetVerticesDirty(); } }
		public float lineSpacing { get { return m_LineSpacing; } set { if (m_LineSpacing == value) return; m_LineSpacing = value; SetVerticesDirty(); } }

		float CharWidth(char c) { return c < 128 ? m_FontSize * 0.5f : m_FontSize; }
		float LineHeight { get { return m_FontSize * 1.2f * m_LineSpacing; } }
		string[] Lines { get { return m_Text.Split('\n'); } }

		float LineWidth(string line)
		{
			float w = 0f;
			foreach (char c in line) if (c != '\r') w += CharWidth(c);
			return w;
		}

		public virtual float preferredWidth
		{
			get { float w = 0f; foreach (string l in Lines) w = Mathf.Max(w, LineWidth(l)); return w; }
		}
		public virtual float preferredHeight { get { return m_Text.Length == 0 ? 0f : Lines.Length * LineHeight; } }

		/// <summary>The layout of the current text in the rect: one UICharInfo per character (the '\n'
		/// included) plus one for the end; rectExtents is the rect (local coordinates).</summary>
		public TextGenerator cachedTextGenerator
		{
			get
			{
				if (m_Generator == null) m_Generator = new TextGenerator();
				Rect r = GetPixelAdjustedRect();
				m_Generator.characters = Layout(r);
				m_Generator.rectExtents = r;
				return m_Generator;
			}
		}

		List<UICharInfo> Layout(Rect r)
		{
			var chars = new List<UICharInfo>();
			string[] lines = Lines;
			float lh = LineHeight, height = lines.Length * lh;
			int a = (int)m_Alignment;
			int col = a % 3, row = a / 3;
			float top = row == 0 ? r.yMax : row == 1 ? r.center.y + height / 2f : r.yMin + height;
			for (int i = 0; i < lines.Length; i++)
			{
				float w = LineWidth(lines[i]);
				float x = col == 0 ? r.xMin : col == 1 ? r.center.x - w / 2f : r.xMax - w;
				float y = top - i * lh;
				foreach (char c in lines[i])
				{
					float cw = c == '\r' ? 0f : CharWidth(c);
					chars.Add(new UICharInfo { cursorPos = new Vector2(x, y), charWidth = cw });
					x += cw;
				}
				// The '\n' that ends the line, or the end of the text after the last line.
				chars.Add(new UICharInfo { cursorPos = new Vector2(x, y), charWidth = 0f });
			}
			return chars;
		}

		protected override void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
			string s = m_Text;
			List<UICharInfo> chars = Layout(GetPixelAdjustedRect());
			Color32 c = color;
			for (int i = 0; i < s.Length; i++)
			{
				if (char.IsWhiteSpace(s[i])) continue;
				UICharInfo ci = chars[i];
				float x0 = ci.cursorPos.x, x1 = x0 + ci.charWidth, y1 = ci.cursorPos.y, y0 = y1 - m_FontSize;
				int start = vh.currentVertCount;
				vh.AddVert(new Vector3(x0, y0), c, Vector2.zero);
				vh.AddVert(new Vector3(x0, y1), c, Vector2.up);
				vh.AddVert(new Vector3(x1, y1), c, Vector2.one);
				vh.AddVert(new Vector3(x1, y0), c, Vector2.right);
				vh.AddTriangle(start, start + 1, start + 2);
				vh.AddTriangle(start + 2, start + 3, start);
			}
		}
	}
}
