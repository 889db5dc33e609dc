// Stand-in for the Unity engine: data and platform services (resources, downloads, prefs, device, sign-in, analytics). Headless, no rendering.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Resources
    {
        // Files under the output folder's Resources/: a TextAsset from <path>.<any extension>,
        // a Sprite from <path>.png; null when absent.
        public static T Load<T>(string path) where T : Object
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            string stem = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            if (typeof(T) == typeof(TextAsset))
            {
                string[] files = Directory.GetFiles(dir, stem + ".*");
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    if (Path.GetFileNameWithoutExtension(file) == stem) return (T)(Object)new TextAsset { name = stem, text = File.ReadAllText(file, Encoding.UTF8) };
                }
            }
            bool sprite = typeof(T) == typeof(Sprite) && File.Exists(full + ".png");
            return sprite ? (T)(Object)new Sprite { name = stem } : null;
        }

        public static void UnloadUnusedAssets() { }
    }

    // Does all its work in the constructor; as a yield value it resumes the next frame.
    public class WWW : IDisposable
    {
        public string error;
        public byte[] bytes;

        public WWW(string url)
        {
            try
            {
                if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    // Throws on a failure or a non-success status, which becomes the error.
                    using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                    {
                        bytes = client.GetByteArrayAsync(url).GetAwaiter().GetResult();
                    }
                    return;
                }
                string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7)) : url;
                path = Path.GetFullPath(path, AppContext.BaseDirectory);
                if (!File.Exists(path)) throw new FileNotFoundException("Couldn't open file " + path);
                bytes = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes);
        public Texture2D texture => error == null ? new Texture2D { bytes = bytes } : null;
        /// <summary>
        /// Always true here. Unity's WWW downloads in the background, so isDone starts false, and
        /// bytes, text and error are only set once it turns true.
        /// </summary>
        public bool isDone => true;
        public void Dispose() { }
    }

    // Kept in memory only.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> store = new Dictionary<string, object>();

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => store.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => store[key] = value;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => store.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => store[key] = value;
        public static bool HasKey(string key) => store.ContainsKey(key);
        public static void DeleteKey(string key) => store.Remove(key);
        public static void DeleteAll() => store.Clear();
        /// <summary>
        /// Writes nothing. Unity's PlayerPrefs writes the keys to disk, so they survive a restart.
        /// </summary>
        public static void Save() { }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android,
        IPhonePlayer,
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    public enum SystemLanguage
    {
        English,
        Korean,
        Japanese,
    }

    public static class Application
    {
        public static List<string> openedURLs = new List<string>();

        public static RuntimePlatform platform { get; set; }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void OpenURL(string url)
        {
            // Only records and prints the address. Unity hands the address to the system to open.
            openedURLs.Add(url);
            Console.Out.WriteLine("OpenURL: " + url);
        }
    }

    public static class SystemInfo
    {
        public static int processorCount { get; set; } = Environment.ProcessorCount;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message);
        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Out.WriteLine("Error: " + message);
    }

    // Answers the package-manager calls a script makes, from installedPackages.
    public class AndroidJavaObject
    {
        public static List<string> installedPackages = new List<string>();
        readonly string kind;
        readonly object value;

        internal AndroidJavaObject(string kind, object value) => (this.kind, this.value) = (kind, value);

        public T GetStatic<T>(string field)
        {
            if (kind == AndroidJavaClass.Player && field == "currentActivity") return (T)(object)new AndroidJavaObject("activity", null);
            throw Unknown("static field", field);
        }

        public T Call<T>(string method, params object[] args)
        {
            switch (kind + "." + method)
            {
                case "activity.getPackageManager":
                    return (T)(object)new AndroidJavaObject("packageManager", null);
                case "packageManager.getInstalledPackages":
                    return (T)(object)new AndroidJavaObject("list", installedPackages.ToArray());
                case "list.size":
                    return (T)(object)((string[])value).Length;
                case "list.get":
                    return (T)(object)new AndroidJavaObject("packageInfo", ((string[])value)[(int)args[0]]);
            }
            throw Unknown("method", method);
        }

        public T Get<T>(string field)
        {
            if (kind == "packageInfo" && field == "packageName") return (T)value;
            throw Unknown("field", field);
        }

        Exception Unknown(string what, string name) => new InvalidOperationException("AndroidJavaObject stand-in: " + kind + " has no " + what + " '" + name + "'");
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        internal const string Player = "com.unity3d.player.UnityPlayer";

        public AndroidJavaClass(string className) : base(className, null)
        {
            if (className != Player) throw new InvalidOperationException("AndroidJavaClass stand-in: unknown class '" + className + "'");
        }
    }

    // The sign-in and leaderboard service.
    public static class Social
    {
        public static string localPlayerId = "local-player-0001";
        public static string localPlayerName = "LocalPlayer";
        public static bool refuseSignIn;
        public static List<KeyValuePair<string, long>> reportedScores = new List<KeyValuePair<string, long>>();

        public static LocalUser localUser { get; internal set; } = new LocalUser();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = localUser.authenticated;
            if (ok)
            {
                reportedScores.Add(new KeyValuePair<string, long>(board, score));
                Console.Out.WriteLine("ReportScore: " + board + " " + score);
            }
            callback?.Invoke(ok);
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public class LocalUser
    {
        public string id { get; private set; } = "";
        public string userName { get; private set; } = "";
        public bool authenticated { get; private set; }

        // Signs in at once unless Social.refuseSignIn is set.
        public void Authenticate(Action<bool> callback)
        {
            bool ok = !Social.refuseSignIn;
            if (ok)
            {
                authenticated = true;
                id = Social.localPlayerId;
                userName = Social.localPlayerName;
            }
            callback?.Invoke(ok);
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static List<KeyValuePair<string, IDictionary<string, object>>> events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            string data = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
            Console.Out.WriteLine("Analytics: " + customEventName + " {" + data + "}");
        }
    }
}
