// Stand-in for UnityEngine's platform services (PlayerPrefs, Debug, Application, Screen, WWW, AndroidJavaObject, inspector attributes): files on disk and console lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's platform services with local files and console output: Application paths
    /// can be set by the host, PlayerPrefs keep int and string values in a text file under
    /// persistentDataPath, and WWW reads local files and finishes only when polled in a later
    /// frame.
    /// </summary>
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
    }

    public static class Application
    {
        // The host sets both paths; the defaults sit beside the build output.
        public static string persistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Assets", "StreamingAssets");

        /// <summary>
        /// Fixed here, whereas Unity reports the platform the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// Always false here, whereas Unity gives true inside the editor.
        /// </summary>
        public static bool isEditor => false;
        public static int targetFrameRate { get; set; } = -1;

        // Stand-in only: every URL opened, in order.
        public static readonly List<string> openedUrls = new List<string>();
        // Stand-in only: set once Quit was called.
        public static bool quitRequested;

        public static void OpenURL(string url)
        {
            // Nothing is opened here; Unity hands the URL to the system.
            Console.WriteLine("[url] " + url);
            openedUrls.Add(url);
        }

        public static void Quit()
        {
            // The process keeps running here; Unity's Quit shuts down the player.
            Console.WriteLine("[quit]");
            quitRequested = true;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1136 by 768 here, whereas Unity reports the real screen size.
        /// </summary>
        public static int width => 1136;
        public static int height => 768;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(Text(message)); }
        public static void LogError(object message) { Console.WriteLine("Error: " + Text(message)); }
        public static void LogException(Exception exception) { Console.WriteLine("Error: " + exception); }

        static string Text(object message) => message == null ? "Null" : message.ToString();
    }

    // Kept in Application.persistentDataPath/PlayerPrefs.txt, one "type key value" line per key
    // (key and value URL-escaped); written on every change, re-read when the folder changes.
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";

        static Dictionary<string, object> s_Values;
        static string s_Folder;

        static Dictionary<string, object> Values
        {
            get
            {
                string folder = Application.persistentDataPath;
                if (s_Values == null || s_Folder != folder)
                {
                    s_Folder = folder;
                    s_Values = Read(Path.Combine(folder, FileName));
                }
                return s_Values;
            }
        }

        static Dictionary<string, object> Read(string file)
        {
            var values = new Dictionary<string, object>();
            if (!File.Exists(file)) return values;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] parts = line.Split(' ');
                if (parts.Length != 3) continue;
                string key = Uri.UnescapeDataString(parts[1]);
                string value = Uri.UnescapeDataString(parts[2]);
                if (parts[0] == "int") values[key] = int.Parse(value);
                else values[key] = value;
            }
            return values;
        }

        static void Write()
        {
            var text = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                text.Append(pair.Value is int ? "int " : "string ");
                text.Append(Uri.EscapeDataString(pair.Key)).Append(' ');
                text.Append(Uri.EscapeDataString(pair.Value.ToString())).Append('\n');
            }
            Directory.CreateDirectory(s_Folder);
            File.WriteAllText(Path.Combine(s_Folder, FileName), text.ToString());
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            // Written to disk on every change here; Unity writes by default only on quit or Save.
            Write();
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Write();
        }

        public static void Save() { Write(); }
    }

    // Reads a "file://" URL or a plain path. Never finishes in the frame it was made in: it is done when
    // polled in a later frame. A missing .png/.jpg is served as the blank placeholder image.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly string m_Url;
        readonly int m_StartFrame;
        bool m_Done;
        byte[] m_Bytes;
        string m_Error;

        public WWW(string url)
        {
            m_Url = url;
            m_StartFrame = Time.frameCount;
        }

        public override bool keepWaiting => !isDone;

        public bool isDone
        {
            get
            {
                if (!m_Done && Time.frameCount > m_StartFrame)
                {
                    Load();
                    m_Done = true;
                }
                return m_Done;
            }
        }

        void Load()
        {
            string path = m_Url.StartsWith("file://") ? m_Url.Substring("file://".Length) : m_Url;
            if (File.Exists(path))
            {
                m_Bytes = File.ReadAllBytes(path);
                return;
            }
            string ext = Path.GetExtension(path).ToLowerInvariant();
            if (ext == ".png" || ext == ".jpg")
            {
                // The error stays null here, whereas Unity's WWW reports an error for a file that
                // is not there.
                m_Bytes = Texture2D.Placeholder().EncodeToPNG();
                return;
            }
            m_Bytes = new byte[0];
            m_Error = "Couldn't open file " + path;
        }

        public string error => m_Error;

        public void Dispose() { m_Bytes = null; }

        public byte[] bytes => m_Bytes;

        public string text
        {
            get
            {
                if (m_Bytes == null) return null;
                using (var reader = new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true))
                    return reader.ReadToEnd();
            }
        }

        // A new texture on every read, as Unity does; bytes it can't decode give the placeholder.
        public Texture2D texture
        {
            get
            {
                if (m_Bytes == null) return null;
                var t = new Texture2D(1, 1);
                return t.LoadImage(m_Bytes) ? t : Texture2D.Placeholder();
            }
        }
    }

    public class AndroidJavaObject
    {
        /// <summary>
        /// Arguments are ignored and no Java object is made, unlike Unity, which creates one
        /// through JNI.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { }

        // No Java runtime here: every static field reads as its default.
        public T GetStatic<T>(string fieldName) => default(T);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min;
        public readonly float max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute { }
}
