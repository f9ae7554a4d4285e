// Stand-in for Unity's application-level statics (Application, Screen, Input, SystemInfo,
// QualitySettings, PlayerPrefs, Debug) and inspector attributes, written from this project's
// callers. Values are settable by the host or a test.
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public static class SleepTimeout { public const int NeverSleep = -1; }

    public static class Application
    {
        static string dataPath, streamingPath;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string identifier { get; set; } = "com.game.client";
        public static string version { get; set; } = "1.0.0";
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string streamingAssetsPath
        {
            get => streamingPath ?? Path.GetFullPath(Path.Combine(Engine.AssetsPath, "StreamingAssets"));
            set => streamingPath = value;
        }
        /// <summary>The writable data folder; default under the user's home.</summary>
        public static string persistentDataPath
        {
            // Defaults to a folder under the user's home and can be set; in Unity
            // persistentDataPath is read-only and chosen by the platform.
            get => dataPath ?? (dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-client"));
            set => dataPath = value;
        }
        /// <summary>
        /// Only raises Engine.QuitRequested for the host to act on; Unity's Application.Quit shuts
        /// the player down and is ignored in the editor.
        /// </summary>
        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static int sleepTimeout { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get; set; }
        /// <summary>Presses a key for the current frame (host or test).</summary>
        public static void PressKey(KeyCode key) => down.Add(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        internal static void EndFrame() => down.Clear();
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get; set; } = Environment.OSVersion.ToString();
        public static string deviceName { get; set; } = Environment.MachineName;
        public static string deviceModel { get; set; } = "PC";
        public static string deviceUniqueIdentifier { get; set; } = Environment.MachineName.GetHashCode().ToString("x8");
        public static DeviceType deviceType { get; set; } = DeviceType.Desktop;
        public static int processorCount { get; set; } = Environment.ProcessorCount;
    }

    /// <summary>Named by a using alias only; no member is called.</summary>
    public static class Random { }

    public static class QualitySettings
    {
        static int level = 2;
        /// <summary>
        /// Fixed at 2 here; Unity returns the quality level currently set.
        /// </summary>
        public static int GetQualityLevel() => level;
    }

    /// <summary>Kept as JSON in PlayerPrefs.json in the data folder.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = System.IO.File.Exists(File) ? JsonMapper.ToObject<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, string>();
                return values;
            }
        }
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;
        /// <summary>
        /// Writes the file on every call; Unity keeps changes in memory until Save or a normal
        /// quit.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonMapper.ToJson(Values));
        }
        /// <summary>Forgets the in-memory copy so the next read loads the file again (a new run).</summary>
        public static void Reload() => values = null;
    }

    public static class Debug
    {
        /// <summary>Every message logged, for the host's console and for tests.</summary>
        public static event Action<string, LogType> LogMessage;
        public static void Log(object message) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogException(Exception e) => Write(e, LogType.Exception);
        static void Write(object message, LogType type)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            LogMessage?.Invoke(text, type);
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName, int order = 0) { } }
    /// <summary>
    /// The type argument is dropped, so nothing can add the required component on AddComponent as
    /// Unity does.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}

namespace UnityEngine.Serialization
{
    /// <summary>Only this namespace is imported (UICustomTextGradient).</summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
