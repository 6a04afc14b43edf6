// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): Time, Screen, Input, Application, Debug,
// Handheld, Resources, SceneManager and the small attribute and yield types. Values are set through Engine.
// Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = Engine.FrameTime;
        /// <summary>
        /// This is fixed at 0.02 and has no setter. In Unity, 0.02 is only the default and can be
        /// changed.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }
    }

    public static class Screen
    {
        /// <summary>
        /// The stub starts at 1080 by 1920, and only `Engine` can change it. Unity reports the real
        /// display size.
        /// </summary>
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public enum HideFlags { None = 0, HideInHierarchy = 1 }

    public static class Input
    {
        static bool held, down;
        internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// Only button 0 is tracked, so button 1 or 2 always reads false here. Unity reports those
        /// buttons too.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }

        public static bool GetMouseButton(int button) { return button == 0 && held; }

        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

        internal static void Set(Vector3 position, bool isHeld)
        {
            mousePosition = position;
            if (isHeld && !held) down = true;
            held = isHeld;
        }

        internal static void EndFrame() { down = false; keysUp.Clear(); }

        internal static void Clear() { held = down = false; keysUp.Clear(); mousePosition = Vector3.zero; }
    }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "persistent");
        public static string streamingAssetsPath { get; internal set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "StreamingAssets");
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Write(message + ""); }

        public static void LogWarning(object message) { Engine.Write("Warning: " + message); }

        public static void LogError(object message) { Engine.Write("Error: " + message); }
    }

    public static class Handheld
    {
        public static int VibrateCount { get; internal set; }

        public static void Vibrate()
        {
            VibrateCount++;
            Engine.Write("[engine] Vibrate");
        }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Engine.LoadResource(path); }

        public static T Load<T>(string path) where T : Object { return Engine.LoadResource(path) as T; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Coroutine { }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame; an unknown name logs an error and changes nothing.</summary>
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
    }
}
