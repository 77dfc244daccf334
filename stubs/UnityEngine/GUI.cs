// Stand-in for the engine's immediate-mode GUI: controls answer the click or typing that the host
// queued at a screen point, and each pass records what it drew. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Texture2D : Object
	{
		public Texture2D(int width, int height) { }

		public void SetPixels(Color[] colors) { }

		public void Apply() { }
	}

	public class GUIContent
	{
		public string text;

		public GUIContent() { }

		public GUIContent(string text) { this.text = text; }

		public static GUIContent none { get { return new GUIContent(""); } }

		public static implicit operator GUIContent(string text) { return new GUIContent(text); }
	}

	public class GUIStyleState
	{
		public Color textColor;
		public Texture2D background;

		internal GUIStyleState Copy() { return (GUIStyleState) MemberwiseClone(); }
	}

	public class GUIStyle
	{
		public int fontSize;
		public TextAnchor alignment;
		public bool wordWrap;
		public TextClipping clipping;
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState();
		public GUIStyleState onNormal = new GUIStyleState();
		public GUIStyleState onActive = new GUIStyleState();

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			fontSize = other.fontSize;
			alignment = other.alignment;
			wordWrap = other.wordWrap;
			clipping = other.clipping;
			normal = other.normal.Copy();
			active = other.active.Copy();
			onNormal = other.onNormal.Copy();
			onActive = other.onActive.Copy();
		}

		float LineHeight { get { return (fontSize == 0 ? 13 : fontSize) * 1.25f; } }

		float CharWidth { get { return (fontSize == 0 ? 13 : fontSize) * 0.6f; } }

		/// <summary>
		/// Width of the longest line and height of all lines, from the text's length and the font
		/// size.
		/// </summary>
		public Vector2 CalcSize(GUIContent content)
		{
			string[] lines = (content.text ?? "").Split('\n');
			return new Vector2(lines.Max(l => l.Length) * CharWidth + 4, lines.Length * LineHeight + 4);
		}

		public float CalcHeight(GUIContent content, float width)
		{
			int lines = 0;
			foreach (string line in (content.text ?? "").Split('\n'))
				lines += wordWrap && width > 0 ? System.Math.Max(1, (int) System.Math.Ceiling(line.Length * CharWidth / width)) : 1;
			return lines * LineHeight + 4;
		}
	}

	public class GUISkin
	{
		readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

		/// <summary>
		/// Hands out the skin's own style of that name, not a copy.
		/// </summary>
		public GUIStyle GetStyle(string styleName)
		{
			if (!styles.TryGetValue(styleName, out GUIStyle style))
				styles[styleName] = style = new GUIStyle { fontSize = 12 };
			return style;
		}
	}

	public static class GUI
	{
		struct ScrollView
		{
			public Rect clip;
			public Vector2 offset;
		}

		static readonly Stack<ScrollView> scrollViews = new Stack<ScrollView>();

		public static int depth;
		public static bool enabled = true;
		public static GUISkin skin = new GUISkin();

		/// <summary>
		/// Records the control and tells whether the queued point lies on it; a disabled control
		/// or one clipped away by its scroll view answers nothing.
		/// </summary>
		static bool Hit(string kind, Rect rect, string text, Vector2? point)
		{
			Vector2 offset = Vector2.zero;
			Rect? clip = null;
			if (scrollViews.Count > 0)
			{
				offset = scrollViews.Peek().offset;
				clip = scrollViews.Peek().clip;
			}
			Rect onScreen = new Rect(rect.x + offset.x, rect.y + offset.y, rect.width, rect.height);
			Host.drawing.Add(new Host.Control { kind = kind, rect = onScreen, text = text });
			return enabled && point != null && onScreen.Contains(point.Value) && (clip == null || clip.Value.Contains(point.Value));
		}

		static bool Clicked(string kind, Rect rect, string text)
		{
			if (!Hit(kind, rect, text, Host.clickAt))
				return false;
			Host.clickAt = null;
			return true;
		}

		static string Typed(string kind, Rect rect, string text)
		{
			if (!Hit(kind, rect, text, Host.typeAt))
				return text;
			Host.typeAt = null;
			return Host.typedText;
		}

		public static bool Button(Rect position, string text, GUIStyle style = null) { return Clicked("Button", position, text); }

		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Clicked("Button", position, content.text); }

		public static bool Toggle(Rect position, bool value, string text, GUIStyle style = null)
		{
			return Clicked("Toggle", position, text) ? !value : value;
		}

		public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) { return Toggle(position, value, content.text, style); }

		public static string TextField(Rect position, string text, GUIStyle style = null) { return Typed("TextField", position, text); }

		public static string TextArea(Rect position, string text, GUIStyle style = null) { return Typed("TextArea", position, text); }

		public static void Label(Rect position, string text, GUIStyle style = null) { Hit("Label", position, text, null); }

		public static void Label(Rect position, GUIContent content, GUIStyle style = null) { Hit("Label", position, content.text, null); }

		public static void Box(Rect position, GUIContent content, GUIStyle style = null) { Hit("Box", position, content.text, null); }

		/// <summary>
		/// Content inside is drawn offset by the view's position less its scroll, and clipped to
		/// the view.
		/// </summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
		{
			Vector2 outer = scrollViews.Count > 0 ? scrollViews.Peek().offset : Vector2.zero;
			scrollViews.Push(new ScrollView
			{
				clip = new Rect(position.x + outer.x, position.y + outer.y, position.width, position.height),
				offset = new Vector2(outer.x + position.x - scrollPosition.x, outer.y + position.y - scrollPosition.y)
			});
			return scrollPosition;
		}

		public static void EndScrollView()
		{
			scrollViews.Pop();
		}

		/// <summary>
		/// Each OnGUI call starts with a fresh state, whatever the last one left unfinished.
		/// </summary>
		internal static void BeginPass()
		{
			scrollViews.Clear();
			enabled = true;
		}
	}
}
