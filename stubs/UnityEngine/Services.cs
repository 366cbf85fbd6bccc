// Stands in for Unity's services: Application, AsyncOperation, Time, Input, KeyCode, Screen, PlayerPrefs, Debug, WWW, WWWForm,
// AndroidJavaClass (the TV box's Java channel) and Social (Game Center).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public sealed class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static void LoadLevel(int index) => Engine.LoadLevel(index);
        public static AsyncOperation LoadLevelAsync(int index)
        {
            var op = new AsyncOperation { level = index };
            Engine.loads.Add(op);
            return op;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int level;
        public bool allowSceneActivation { get; set; } = true;
        public float progress { get; private set; }
        public bool isDone { get; private set; }

        internal void Step()
        {
            if (allowSceneActivation && progress >= 0.9f) { Engine.LoadLevel(level); progress = 1f; isDone = true; }
            else progress = Math.Min(0.9f, progress + 0.3f);
        }
    }

    public sealed class Time
    {
        public static float time => Engine.time;
        /// <summary>
        /// This stub fixes the frame time at one thirtieth of a second, whereas Unity measures the
        /// real time between frames.
        /// </summary>
        public static float deltaTime => 1f / 30f;
        public static float realtimeSinceStartup => Engine.time;
    }

    public sealed class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public sealed class Input
    {
        internal static readonly List<KeyCode> pending = new List<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>();

        internal static void Edge() { down = new HashSet<KeyCode>(pending); pending.Clear(); }
        internal static void Clear() { pending.Clear(); down.Clear(); }

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool anyKeyDown => down.Count > 0;
        /// <summary>
        /// In Unity anyKey stays true while any key is held, but in this stub it is true only on
        /// the frame a key was pressed, the same as anyKeyDown.
        /// </summary>
        public static bool anyKey => down.Count > 0;
        /// <summary>
        /// This stub always returns false, whereas Unity reports a press of the given mouse button.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => false;
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftBracket, RightBracket, UpArrow, DownArrow, RightArrow, LeftArrow,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Numlock, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        LeftCommand, LeftWindows, RightCommand, RightWindows, AltGr, Help, Print, SysReq, Break, Menu,
        JoystickButton0, JoystickButton1, Joystick1Button0,
    }

    public sealed class PlayerPrefs
    {
        internal static Dictionary<string, object> prefs;
        static string loadedFrom;

        static Dictionary<string, object> All()
        {
            string file = Path.Combine(Engine.DataPath, "PlayerPrefs.json");
            if (prefs != null && loadedFrom == file) return prefs;
            prefs = new Dictionary<string, object>();
            loadedFrom = file;
            if (File.Exists(file))
                foreach (var p in JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateObject())
                    prefs[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString()
                        : p.Value.TryGetInt32(out int i) ? i : (object)(float)p.Value.GetDouble();
            return prefs;
        }
        /// <summary>
        /// Each set writes the whole file at once in this stub, while Unity keeps changes in memory
        /// until Save is called or the application quits.
        /// </summary>
        static void Set(string key, object value) { All()[key] = value; Save(); }

        public static void Save() => File.WriteAllText(Path.Combine(Engine.DataPath, "PlayerPrefs.json"), JsonSerializer.Serialize(All()));
        public static void DeleteKey(string key) { All().Remove(key); Save(); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => All().TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            All().TryGetValue(key, out object v) && v is string s ? s : defaultValue;
    }

    public sealed class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("WARN: " + message);
        public static void LogError(object message) => Console.WriteLine("ERROR: " + message);
        public static void LogException(Exception exception) =>
            Console.WriteLine($"ERROR: {exception.GetType().Name}: {exception.Message} {exception.StackTrace?.Split('\n')[0].Trim()}");
        /// <summary>
        /// This stub draws nothing, whereas Unity draws the ray in the Scene view for the given
        /// duration.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public sealed class WWWForm
    {
        internal readonly MultipartFormDataContent content = new MultipartFormDataContent();
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            var part = new ByteArrayContent(contents);
            part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(mimeType);
            content.Add(part, fieldName, fileName);
        }
    }

    // Real HTTP, done at once when the WWW is made so that runs repeat; isDone is then true.
    public sealed class WWW : YieldInstruction
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly string url;
        public byte[] bytes { get; private set; } = new byte[0];
        public string error { get; private set; }
        public bool isDone => true;
        public string text => Encoding.UTF8.GetString(bytes);
        public Texture2D texture => Texture2D.FromBytes(url, bytes);

        public WWW(string url) : this(url, (HttpContent)null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.content, null) { }
        public WWW(string url, byte[] postData, Hashtable headers) : this(url, postData == null ? null : new ByteArrayContent(postData), headers) { }

        WWW(string url, HttpContent body, Hashtable headers)
        {
            this.url = url;
            try
            {
                var req = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, url) { Content = body };
                if (headers != null)
                    foreach (DictionaryEntry h in headers)
                    {
                        string k = h.Key.ToString(), v = h.Value?.ToString();
                        if (k.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) { if (body != null) body.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(v); }
                        else req.Headers.TryAddWithoutValidation(k, v);
                    }
                if (body is ByteArrayContent && body.Headers.ContentType == null)
                    body.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
                using HttpResponseMessage resp = http.Send(req);
                bytes = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                if (!resp.IsSuccessStatusCode) error = $"{(int)resp.StatusCode} {resp.ReasonPhrase}";
            }
            catch (Exception e) { error = e.Message; }
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        public void Dispose() { }
    }

    // The TV box's Java channel cn.lorlerio.MjChannel: a payment is always answered unpaid, PromptQuit ends the program.
    public class AndroidJavaClass : AndroidJavaObject
    {
        readonly string className;
        public AndroidJavaClass(string className) { this.className = className; }

        public void CallStatic(string methodName, params object[] args)
        {
            Debug.Log($"{className}.{methodName}({string.Join(", ", args)})");
            if (className != "cn.lorlerio.MjChannel") return;
            if (methodName == "PromptQuit") Engine.QuitRequested = true;
            else if (methodName == "Pay")
                Engine.Later(() =>
                {
                    // UnitySendMessage(<object of the PurchaseManager>, "PayResult", reason)
                    GameObject receiver = Engine.Live().FirstOrDefault(g => g.comps.Any(c => c.GetType().Name == "PurchaseManager"));
                    if (receiver != null) GameObject.Find(receiver.name)?.SendMessage("PayResult", "支付未完成");
                });
        }
    }

    public static class Social
    {
        public static ILocalUser localUser { get; } = new LocalUser();

        class LocalUser : ILocalUser
        {
            public string id => "";
            public string userName => "";
            public Texture2D image => null;
            /// <summary>
            /// In this stub the callback always gets false on a later step, so the user is never
            /// signed in, whereas Unity's result depends on the platform's sign-in.
            /// </summary>
            public void Authenticate(Action<bool> callback) => Engine.Later(() => callback(false));
            public override string ToString() => "LocalUser (not signed in)";
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
        string userName { get; }
        Texture2D image { get; }
    }
    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine.UI { internal class Placeholder { } }
namespace UnityEngine.SceneManagement { internal class Placeholder { } }
namespace UnityEngine.Events { internal class Placeholder { } }
