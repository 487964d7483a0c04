using UnityEngine;

/// <summary>
/// Scales the 1280x720 design to the screen and draws the custom buttons and labels.
/// </summary>
public class GUIHelper {

	private const float designWidth = 1280f;
	private const float designHeight = 720f;

	public int ScreenWidth {
		get { return Screen.width; }
	}

	public int ScreenHeight {
		get { return Screen.height; }
	}

	/// <summary>
	/// A design pixel size scaled by the smaller of the two screen ratios, so the layout keeps its shape.
	/// </summary>
	public int value(int designPixels) {
		float scale = Mathf.Min(ScreenWidth / designWidth, ScreenHeight / designHeight);
		return (int)(designPixels * scale);
	}

	public Rect createCenteredRect(float width, float height) {
		return new Rect((ScreenWidth - width) / 2f, (ScreenHeight - height) / 2f, width, height);
	}

	/// <summary>
	/// A copy of the style whose background is a 1x1 texture of the given colour.
	/// </summary>
	public static GUIStyle SetBackground(GUIStyle style, float r, float g, float b, float a) {
		Texture2D texture = new Texture2D(1, 1);
		texture.SetPixel(0, 0, new Color(r, g, b, a));
		texture.Apply();
		GUIStyle copy = new GUIStyle(style);
		copy.normal.background = texture;
		return copy;
	}

	public static bool drawCustomButton(Rect rect, GUIContent content, GUIStyle style) {
		return GUI.Button(rect, content, style);
	}

	public static void drawCustomLabel(Rect rect, GUIContent content, GUIStyle style) {
		GUI.Label(rect, content, style);
	}
}
