// Stand-in for the Unity engine (Resources, PlayerPrefs, Application, Screen, Debug, GUIUtility): written from the callers in src/ and Unity's documented behaviour, not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static partial class Resources
    {
        /// <summary>Stand-in only: folder that holds the TextAssets (default: the output's Resources folder).</summary>
        public static string RootFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
        internal static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
        internal static readonly Dictionary<(Type, string), Object> s_Assets = new Dictionary<(Type, string), Object>();
        static readonly string[] s_TextExt = { ".txt", ".xml", ".bytes", ".json", ".md" };

        /// <summary>Stand-in only: makes go the prefab at path; it leaves the scene (no Awake/Update, not found by GameObject.Find).</summary>
        public static void RegisterPrefab(string path, GameObject go)
        {
            go.m_Transform.Detach();
            go.m_IsAssetRoot = true;
            s_Prefabs[Norm(path)] = go;
            EngineLoop.Refresh(go);
        }
        static string Norm(string path) => path.Replace('\\', '/').Trim('/');

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            if (path == null) return null;
            path = Norm(path);
            if (s_Prefabs.TryGetValue(path, out GameObject go) && !Object.IsNull(go))
            {
                if (type.IsAssignableFrom(typeof(GameObject))) return go;
                if (typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string ext in s_TextExt)
                {
                    string f = Path.Combine(RootFolder, path + ext);
                    // The text is read from a loose file under RootFolder, trying the extensions
                    // in s_TextExt in order, and a new TextAsset is made on each call; Unity loads
                    // from the Resources assets built into the player.
                    if (File.Exists(f)) return new TextAsset(File.ReadAllText(f, Encoding.UTF8)) { name = LastSegment(path) };
                }
            }
            if (type == typeof(Object) || type == typeof(GameObject) || type == typeof(TextAsset) || typeof(Component).IsAssignableFrom(type)
                || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
            // Missing art: a blank placeholder of the requested type, the same one for the same path.
            if (!s_Assets.TryGetValue((type, path), out Object a) || Object.IsNull(a))
            {
                // Unity returns null when no asset exists at the path, but this stub never does
                // for a concrete type that has a parameterless constructor.
                a = (Object)Activator.CreateInstance(type);
                a.name = LastSegment(path);
                s_Assets[(type, path)] = a;
            }
            return a;
        }
        static string LastSegment(string path) { int i = path.LastIndexOf('/'); return i >= 0 ? path.Substring(i + 1) : path; }
    }

    /// <summary>Kept in Application.persistentDataPath/PlayerPrefs.txt (type TAB key TAB value per line), written on every change.</summary>
    public static partial class PlayerPrefs
    {
        internal static Dictionary<string, (char type, string value)> s_Data;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
        static Dictionary<string, (char type, string value)> Data
        {
            get
            {
                if (s_Data != null) return s_Data;
                s_Data = new Dictionary<string, (char type, string value)>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length == 3 && p[0].Length == 1) s_Data[Unesc(p[1])] = (p[0][0], Unesc(p[2]));
                    }
                return s_Data;
            }
        }
        static string Esc(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unesc(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 >= s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }
        static void Set(string key, char type, string value) { Data[key] = (type, value); Save(); }
        static string Get(string key, char type) => Data.TryGetValue(key, out var v) && v.type == type ? v.value : null;

        public static void SetString(string key, string value) => Set(key, 's', value ?? "");
        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => int.TryParse(Get(key, 'i'), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => float.TryParse(Get(key, 'f'), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var kv in Data) sb.Append(kv.Value.type).Append('\t').Append(Esc(kv.Key)).Append('\t').Append(Esc(kv.Value.value)).Append('\n');
            string tmp = FilePath + ".tmp";
            File.WriteAllText(tmp, sb.ToString(), new UTF8Encoding(false));
            File.Move(tmp, FilePath, true);
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }
    public enum SystemLanguage
    {
        English = 10, Japanese = 22
    }

    public static partial class Application
    {
        /// <summary>Env PB_PLATFORM (a RuntimePlatform name, e.g. OSXPlayer) if set, else LinuxPlayer.</summary>
        public static RuntimePlatform platform => Enum.TryParse(Environment.GetEnvironmentVariable("PB_PLATFORM"), out RuntimePlatform p) ? p : RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// Both values are fixed in this stub, while Unity reads the version and product name from
        /// the project's player settings.
        /// </summary>
        public static string version => "1.0.0";
        public static string productName => "ProgrammingBlock";
        public static SystemLanguage systemLanguage
        {
            get
            {
                // Only English or Japanese can come back here, chosen from the LC_ALL or LANG
                // variables, while Unity reports the operating system's language from its full
                // list.
                string l = Environment.GetEnvironmentVariable("LC_ALL");
                if (string.IsNullOrEmpty(l)) l = Environment.GetEnvironmentVariable("LANG");
                return l != null && l.StartsWith("ja", StringComparison.OrdinalIgnoreCase) ? SystemLanguage.Japanese : SystemLanguage.English;
            }
        }
        /// <summary>Env PB_DATA_PATH if set, else $HOME/.local/share/ProgrammingBlock; created when missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("PB_DATA_PATH");
                if (string.IsNullOrEmpty(p))
                {
                    string home = Environment.GetEnvironmentVariable("HOME");
                    if (string.IsNullOrEmpty(home)) home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    p = Path.Combine(home, ".local", "share", "ProgrammingBlock");
                }
                Directory.CreateDirectory(p);
                return p;
            }
        }
        /// <summary>
        /// This only prints the URL to standard output, while Unity opens it in the system's
        /// browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
        /// <summary>
        /// This only sets EngineLoop.QuitRequested, while in a built player Unity's Quit shuts the
        /// application down.
        /// </summary>
        public static void Quit() => EngineLoop.QuitRequested = true;
    }

    public static partial class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static float dpi => 96f;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static Rect safeArea => new Rect(0, 0, width, height);
        /// <summary>
        /// Width and height change at once here, while Unity applies a new resolution at the next
        /// frame.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public static partial class SleepTimeout
    {
        public const int SystemSetting = -2;
    }

    public static partial class GUIUtility
    {
        /// <summary>The clipboard, kept in Application.persistentDataPath/Clipboard.txt: like the system's it outlives the program, and it can be read and set from outside.</summary>
        public static string systemCopyBuffer
        {
            get => File.Exists(ClipFile) ? File.ReadAllText(ClipFile, Encoding.UTF8) : "";
            set => File.WriteAllText(ClipFile, value ?? "", new UTF8Encoding(false));
        }
        static string ClipFile => Path.Combine(Application.persistentDataPath, "Clipboard.txt");
    }

    public static partial class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }
}
