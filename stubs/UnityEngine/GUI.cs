// Stand-in for the Unity engine (UnityEngine): immediate-mode GUI. Nothing is drawn; layout groups
// are kept on a stack, and an End without its matching Begin throws as Unity's does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyle
    {
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
    }

    public static class GUILayout
    {
        private static readonly Stack<string> groups = new Stack<string>();

        /// <summary>
        /// The options are ignored and the position comes back unchanged. Unity lays the view out
        /// by the options and returns the scrolled position.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            groups.Push("ScrollView");
            return scrollPosition;
        }

        /// <summary>
        /// The style is ignored here, while Unity draws the view with it.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style)
        {
            return BeginScrollView(scrollPosition);
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options)
        {
            return BeginScrollView(scrollPosition);
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options)
        {
            return BeginScrollView(scrollPosition);
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, GUIStyle background, params GUILayoutOption[] options)
        {
            return BeginScrollView(scrollPosition);
        }

        public static void EndScrollView()
        {
            End("ScrollView");
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
            groups.Push("Horizontal");
        }

        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options)
        {
            groups.Push("Horizontal");
        }

        public static void EndHorizontal()
        {
            End("Horizontal");
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
            groups.Push("Vertical");
        }

        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options)
        {
            groups.Push("Vertical");
        }

        public static void EndVertical()
        {
            End("Vertical");
        }

        public static void BeginArea(Rect screenRect)
        {
            groups.Push("Area");
        }

        public static void EndArea()
        {
            End("Area");
        }

        /// <summary>
        /// Adds nothing here, while Unity inserts a flexible space element.
        /// </summary>
        public static void FlexibleSpace()
        {
        }

        private static void End(string group)
        {
            if (groups.Count == 0 || groups.Peek() != group)
            {
                throw new ArgumentException("End" + group + ": Begin" + group + " must be called first.");
            }
            groups.Pop();
        }
    }
}
