// Stand-in of the Unity engine: time, screen, application, log and input. The host sets the
// screen and each frame's input; a frame's input is cleared after the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Unity's Screen sizes are read-only and report the real display; this stub lets the host
        /// set them and starts from a fixed size.
        /// </summary>
        public static int width { get; set; } = 667;
        public static int height { get; set; } = 1125;
    }

    public static class Application
    {
        /// <summary>Tells the host to end.</summary>
        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            Host.QuitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { LeftControl }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static Touch[] touches = new Touch[0];
        static Vector2 _hostMouse, _scroll;
        static bool _hostHeld, _held, _down, _up, _leftControl;

        /// <summary>When set, the first touch also drives the mouse.</summary>
        public static bool simulateMouseWithTouches { get; set; }
        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta => _scroll;
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        /// <summary>
        /// Only button 0 answers here; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && _held;
        public static bool GetMouseButtonDown(int button) => button == 0 && _down;
        public static bool GetMouseButtonUp(int button) => button == 0 && _up;
        public static bool GetKey(KeyCode key) => key == KeyCode.LeftControl && _leftControl;

        internal static void SetMouse(Vector2 position, bool held, Vector2 scroll, bool leftControl)
        {
            _hostMouse = position;
            _hostHeld = held;
            _scroll = scroll;
            _leftControl = leftControl;
        }

        internal static void BeginFrame()
        {
            bool held = _hostHeld;
            Vector2 position = _hostMouse;
            if (simulateMouseWithTouches && touches.Length > 0)
            {
                position = touches[0].position;
                held = touches[0].phase != TouchPhase.Ended && touches[0].phase != TouchPhase.Canceled;
            }
            // Unlike Unity, mousePosition here changes only while the button is held and on the
            // release frame.
            if (held || _held)
                mousePosition = position;
            _down = held && !_held;
            _up = !held && _held;
            _held = held;
        }

        internal static void EndFrame()
        {
            touches = new Touch[0];
            _hostHeld = _leftControl = false;
            _scroll = Vector2.zero;
        }

        internal static void Reset()
        {
            EndFrame();
            _held = _down = _up = false;
            mousePosition = Vector3.zero;
        }
    }
}
