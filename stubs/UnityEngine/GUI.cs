// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, Gizmos): records drawn texts; the host presses buttons and types.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyleState
    {
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState hover = new GUIStyleState();
        public GUIStyleState active = new GUIStyleState();
        public TextAnchor alignment;
        public FontStyle fontStyle;
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static Color color = Color.white;
        public static int depth;

        internal static List<string> drawn = new List<string>();
        internal static string pressText;
        internal static bool pressed;
        internal static string typeLabel;
        internal static string typeText;
        internal static bool typed;
        internal static string lastLabel;

        internal static void BeginPass()
        {
            drawn.Clear();
            lastLabel = null;
        }

        internal static void Reset()
        {
            color = Color.white;
            depth = 0;
            drawn.Clear();
            pressText = null;
            typeLabel = null;
            typeText = null;
            lastLabel = null;
        }

        internal static void DrawLabel(string text)
        {
            drawn.Add(text);
            lastLabel = text;
        }

        /// <summary>
        /// A button counts as clicked only when its text equals the host's pressText. Only the
        /// first match returns true, and later ones return false while pressed stays set. Position
        /// and style are ignored, unlike a Unity button, which reacts to the pointer.
        /// </summary>
        internal static bool DrawButton(string text)
        {
            drawn.Add(text);
            if (!pressed && pressText != null && text == pressText)
            {
                pressed = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// A field takes the host's typeText only when the label drawn just before it matches
        /// typeLabel. For example, a field drawn right after Label("Name") gets typeText when
        /// typeLabel is "Name", once per reset of typed. Otherwise the value comes back unchanged.
        /// </summary>
        internal static string DrawField(string value)
        {
            drawn.Add(value);
            if (!typed && typeLabel != null && lastLabel == typeLabel)
            {
                typed = true;
                return typeText;
            }
            return value;
        }

        public static void Label(Rect position, string text) { DrawLabel(text); }
        public static bool Button(Rect position, string text, GUIStyle style) { return DrawButton(text); }

        /// <summary>
        /// Nothing is drawn and nothing is added to drawn, where Unity renders the texture.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image)
        {
        }

        /// <summary>
        /// The window function runs at once inside this call, and the rect comes back unchanged,
        /// whereas Unity can return a rect moved by GUI.DragWindow.
        /// </summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            drawn.Add(text);
            func(id);
            return clientRect;
        }
    }

    public static class GUILayout
    {
        public static void BeginVertical() { }
        public static void EndVertical() { }
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static void Label(string text, params GUILayoutOption[] options) { GUI.DrawLabel(text); }
        public static bool Button(string text) { return GUI.DrawButton(text); }
        public static string TextField(string text) { return GUI.DrawField(text); }
        /// <summary>
        /// The mask character is ignored, so the field is recorded and typed into like a plain text
        /// field.
        /// </summary>
        public static string PasswordField(string password, char maskChar) { return GUI.DrawField(password); }
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}
