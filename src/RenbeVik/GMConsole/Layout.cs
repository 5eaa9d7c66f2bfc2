/*
 * Wraps Unity IMGUI begin/end pairs and GUI state changes in IDisposable objects meant for using
 * blocks. Creating one begins a group or sets a state, and disposing it ends the group or restores
 * the previous state, even when the block exits through an exception. Each wrapper keeps a
 * disposed flag so that a second Dispose does nothing, which keeps begin and end calls balanced.
 * Nested blocks must be disposed in reverse order of creation, which using statements do.
 */
using System;
using UnityEngine;

namespace RenbeVik.GMConsole
{
	public class Layout
	{
		public class Scroll : IDisposable
		{
			bool _disposed;

			/// <summary>
			/// Private, so a scroll group can only be opened through the ScrollView methods, each
			/// of which begins the view before returning.
			/// </summary>
			Scroll()
			{
			}

			/// <summary>
			/// The updated scroll offset is written back through ref, so the caller's field keeps
			/// the position from one frame to the next.
			/// </summary>
			public static Scroll ScrollView(ref Vector2 scrollPosition)
			{
				var scroll = new Scroll();
				scrollPosition = GUILayout.BeginScrollView(scrollPosition);

				return scroll;
			}

			public static Scroll ScrollView(ref Vector2 scrollPosition, GUIStyle style)
			{
				var scroll = new Scroll();
				scrollPosition = GUILayout.BeginScrollView(scrollPosition, style);

				return scroll;
			}

			public static Scroll ScrollView(ref Vector2 scrollPosition, params GUILayoutOption[] options)
			{
				var scroll = new Scroll();
				scrollPosition = GUILayout.BeginScrollView(scrollPosition, options);

				return scroll;
			}

			public static Scroll ScrollView(ref Vector2 scrollPosition,
			  bool alwaysShowHorizontal,
			  bool alwaysShowVertical,
			  params GUILayoutOption[] options)
			{
				var scroll = new Scroll();
				scrollPosition = GUILayout.BeginScrollView(scrollPosition,
				  alwaysShowHorizontal, alwaysShowVertical, options);

				return scroll;
			}

			public static Scroll ScrollView(ref Vector2 scrollPosition,
			  bool alwaysShowHorizontal,
			  bool alwaysShowVertical,
			  GUIStyle horizontalScrollbar,
			  GUIStyle verticalScrollbar,
			  params GUILayoutOption[] options)
			{
				var scroll = new Scroll();
				scrollPosition = GUILayout.BeginScrollView(scrollPosition,
				  alwaysShowHorizontal, alwaysShowVertical, horizontalScrollbar,
				  verticalScrollbar, options);

				return scroll;
			}

			public static Scroll ScrollView(ref Vector2 scrollPosition,
			  bool alwaysShowHorizontal,
			  bool alwaysShowVertical,
			  GUIStyle horizontalScrollbar,
			  GUIStyle verticalScrollbar,
			  GUIStyle background,
			  params GUILayoutOption[] options)
			{
				var scroll = new Scroll();
				scrollPosition = GUILayout.BeginScrollView(scrollPosition,
				  alwaysShowHorizontal, alwaysShowVertical, horizontalScrollbar,
				  verticalScrollbar, background, options);

				return scroll;
			}

			public void Dispose()
			{
				if (_disposed)
					return;

				GUILayout.EndScrollView();

				_disposed = true;
			}
		}

		public class SetColor : IDisposable
		{
			readonly Color _color;
			bool _disposed;

			public SetColor(Color color)
			{
				// The previous color is saved before the new one is set, so nested SetColor blocks
				// restore each earlier color in turn as they close.
				_color = GUI.color;
				GUI.color = color;
			}

			public void Dispose()
			{
				if (_disposed)
					return;

				GUI.color = _color;

				_disposed = true;
			}
		}

		public class GUIEnabled : IDisposable
		{
			readonly bool _enabled;
			bool _disposed;

			public GUIEnabled(bool enabled)
			{
				// Same save-and-restore pattern for GUI.enabled: controls inside the block take
				// the given state, and whatever state held before returns afterwards.
				_enabled = GUI.enabled;
				GUI.enabled = enabled;
			}

			public void Dispose()
			{
				if (_disposed)
					return;

				GUI.enabled = _enabled;

				_disposed = true;
			}
		}

		public class Horizontal : IDisposable
		{
			bool _disposed;

			public Horizontal()
			{
				GUILayout.BeginHorizontal();
			}

			public Horizontal(params GUILayoutOption[] options)
			{
				GUILayout.BeginHorizontal(options);
			}

			public Horizontal(GUIStyle style, params GUILayoutOption[] options)
			{
				GUILayout.BeginHorizontal(style, options);
			}

			public void Dispose()
			{
				if (_disposed)
					return;

				GUILayout.EndHorizontal();

				_disposed = true;
			}
		}

		public class AlignToCenter : IDisposable
		{
			bool _disposed;

			public AlignToCenter()
			{
				// Flexible space before the content and again after it pushes the content to the
				// middle of the enclosing layout group.
				GUILayout.FlexibleSpace();
			}

			public void Dispose()
			{
				if (_disposed)
					return;

				GUILayout.FlexibleSpace();

				_disposed = true;
			}
		}

		public class Vertical : IDisposable
		{
			bool _disposed;

			public Vertical()
			{
				GUILayout.BeginVertical();
			}

			public Vertical(params GUILayoutOption[] options)
			{
				GUILayout.BeginVertical(options);
			}

			public Vertical(GUIStyle style, params GUILayoutOption[] options)
			{
				GUILayout.BeginVertical(style, options);
			}

			public void Dispose()
			{
				if (_disposed)
					return;

				GUILayout.EndVertical();

				_disposed = true;
			}
		}

		public class Area : IDisposable
		{
			bool _disposed;

			public Area(Rect rect)
			{
				// Content inside the block is laid out within rect rather than in the surrounding
				// layout flow.
				GUILayout.BeginArea(rect);
			}

			public void Dispose()
			{
				if (_disposed)
					return;

				GUILayout.EndArea();

				_disposed = true;
			}
		}
	}
}
