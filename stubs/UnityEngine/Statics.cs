// Stand-in for the Unity engine (Input, Screen, SystemInfo, QualitySettings, GUI, Gizmos, attributes, enums): plain settable state of a device with no touches and no keys pressed.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    // A finger on the screen; its phase is Began (it has just touched) unless the host or a test sets another.
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode { Escape = 27 }

    // State is set by the host or a test: keys/buttons held, and those pressed or released this frame.
    public static class Input
    {
        public static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>(), KeysDown = new HashSet<KeyCode>();
        public static readonly HashSet<int> MouseButtons = new HashSet<int>(), MouseButtonsDown = new HashSet<int>(), MouseButtonsUp = new HashSet<int>();
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static Vector3 mousePosition { get; set; }
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKey(KeyCode key) => Keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
        public static bool GetMouseButton(int button) => MouseButtons.Contains(button);
        public static bool GetMouseButtonDown(int button) => MouseButtonsDown.Contains(button);
        public static bool GetMouseButtonUp(int button) => MouseButtonsUp.Contains(button);
    }

    /// <summary>
    /// Unity reports the real window size through read-only properties, but here width and height
    /// are plain settable values that start at 1920 by 1080.
    /// </summary>
    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>
    /// graphicsMemorySize and processorFrequency are fixed at 0, while Unity reports the device's
    /// megabytes and megahertz. systemMemorySize is the memory the .NET runtime sees as available,
    /// shifted right 20 bits to turn bytes into megabytes.
    /// </summary>
    public static class SystemInfo
    {
        public static int graphicsMemorySize => 0;
        public static int processorCount => Environment.ProcessorCount;
        public static int processorFrequency => 0;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        public static int Level { get; private set; }
        public static void SetQualityLevel(int index) { Level = index; }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum RuntimePlatform { WindowsPlayer = 2, Android = 11, LinuxPlayer = 13 }

    public enum SystemLanguage
    {
        Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Portuguese = 28,
        Russian = 30, Spanish = 34, Thai = 37, Turkish = 38, ChineseSimplified = 40, ChineseTraditional = 41
    }

    public class GUIStyle { }

    // OnGUI is never called; these draw nothing.
    public static class GUI
    {
        public static bool Button(Rect position, string text) => false;
        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }
}
