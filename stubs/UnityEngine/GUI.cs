// Stand-in for the Unity 4 engine (UnityEngine): immediate-mode GUI that records each item of the frame with its
// absolute rect and its text or texture name. A button answers the frame's click point.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, MiddleLeft, MiddleCenter, MiddleRight }

	public enum ScaleMode { StretchToFill, ScaleToFit }

	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.white;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState();
		public GUIStyleState hover = new GUIStyleState();
		public int fontSize = 14;
		public TextAnchor alignment = TextAnchor.UpperLeft;

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			normal.background = other.normal.background;
			normal.textColor = other.normal.textColor;
			active.background = other.active.background;
			active.textColor = other.active.textColor;
			hover.background = other.hover.background;
			hover.textColor = other.hover.textColor;
			fontSize = other.fontSize;
			alignment = other.alignment;
		}

		/// <summary>An estimate: 0.6 of the font size a character, 1.3 of it a line.</summary>
		public Vector2 CalcSize(GUIContent content)
		{
			return new Vector2(content.text.Length * fontSize * 0.6f, fontSize * 1.3f);
		}
	}

	public class GUISkin
	{
		public GUIStyle box = new GUIStyle();
		public GUIStyle label = new GUIStyle();
		public GUIStyle button = new GUIStyle();
		public GUIStyle horizontalSlider = new GUIStyle();
		public GUIStyle horizontalSliderThumb = new GUIStyle();
		public GUIStyle verticalScrollbar = new GUIStyle();
		public GUIStyle horizontalScrollbar = new GUIStyle();
	}

	public class GUIContent
	{
		public string text = string.Empty;
		public Texture image;

		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }

		internal string Describe() { return image != null ? image.name : text; }
	}

	/// <summary>One recorded item: what it is, where it was drawn on the screen, and its text or texture name.</summary>
	public class GUIItem
	{
		public string kind;
		public Rect rect;
		public string text;

		public override string ToString() { return kind + " " + rect + " " + text.Replace("\r\n", " "); }
	}

	public static class GUI
	{
		/// <summary>The screen point (top-left origin) that the host clicks in the next frame.</summary>
		public static Vector2? clickPoint;

		static List<GUIItem> items = new List<GUIItem>();
		static readonly Stack<Vector2> offsets = new Stack<Vector2>();
		static Vector2 offset;

		/// <summary>The items of the last frame that ran.</summary>
		public static List<GUIItem> lastFrame { get; private set; } = new List<GUIItem>();

		internal static void BeginFrame()
		{
			items = new List<GUIItem>();
			offsets.Clear();
			offset = new Vector2(0f, 0f);
		}

		internal static void EndFrame() { lastFrame = items; }

		static Rect Record(string kind, Rect position, string text)
		{
			Rect screen = new Rect(position.x + offset.x, position.y + offset.y, position.width, position.height);
			items.Add(new GUIItem { kind = kind, rect = screen, text = text });
			return screen;
		}

		static bool TakeClick(Rect screen)
		{
			if(clickPoint.HasValue && screen.Contains(clickPoint.Value))
			{
				clickPoint = null;
				return true;
			}
			return false;
		}

		/// <summary>
		/// The style is ignored and the item is only recorded; Unity draws it with the style.
		/// </summary>
		public static void Box(Rect position, string text, GUIStyle style) { Record("box", position, text); }
		public static void Label(Rect position, string text, GUIStyle style) { Record("label", position, text); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { Record("label", position, content.Describe()); }

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode = ScaleMode.StretchToFill)
		{
			Record("texture", position, image == null ? string.Empty : image.name);
		}

		/// <summary>
		/// True when the frame's click point lies in the rect, and the first item containing it
		/// takes the click; Unity's button answers a mouse release over it.
		/// </summary>
		public static bool Button(Rect position, string text, GUIStyle style) { return TakeClick(Record("button", position, text)); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return TakeClick(Record("button", position, content.Describe())); }

		/// <summary>A click on the slider sets the value from the click's x.</summary>
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb)
		{
			Rect screen = Record("slider", position, value.ToString("0.00"));
			Vector2? click = clickPoint;
			if(TakeClick(screen))
			{
				value = leftValue + (rightValue - leftValue) * (click.Value.x - screen.x) / screen.width;
			}
			return value;
		}

		public static void BeginGroup(Rect position)
		{
			offsets.Push(offset);
			// Only shifts later items; Unity's group also clips what is drawn to its rect.
			offset = new Vector2(offset.x + position.x, offset.y + position.y);
		}

		public static void EndGroup() { offset = offsets.Pop(); }

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
		{
			offsets.Push(offset);
			offset = new Vector2(offset.x + position.x - scrollPosition.x, offset.y + position.y - scrollPosition.y);
			// Hands back the position unchanged and clips nothing; Unity's scroll view returns the
			// position after the user scrolls it.
			return scrollPosition;
		}

		public static void EndScrollView() { offset = offsets.Pop(); }
	}
}
