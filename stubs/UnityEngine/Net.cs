// Stand-in for the Unity engine: WWW (file:// and http(s):// on a background task), WWWForm and JsonUtility (System.Text.Json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public Dictionary<string, string> headers { get; } = new Dictionary<string, string>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        internal HttpContent Content() { return new FormUrlEncodedContent(fields); }
    }

    /// <summary>A download finishing on a background task; a coroutine yielding it resumes when it is done.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task task;
        volatile bool done;
        byte[] result = new byte[0];
        string failure;

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            task = Task.Run(() => Fetch(url, form));
        }

        async Task Fetch(string address, WWWForm form)
        {
            try
            {
                if (address.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = address.Substring("file://".Length);
                    if (!File.Exists(path)) failure = "Couldn't open file " + path;
                    else result = File.ReadAllBytes(path);
                }
                else if (address.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || address.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    using (HttpResponseMessage response = form == null ? await client.GetAsync(address) : await client.PostAsync(address, form.Content()))
                    {
                        result = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                else failure = "<url> malformed";
            }
            catch (Exception e)
            {
                result = new byte[0];
                failure = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            finally { done = true; }
        }

        internal bool WaitUntilDone(double seconds)
        {
            if (!done) task.Wait(TimeSpan.FromSeconds(seconds));
            return done;
        }

        public string url { get; }
        public bool isDone { get { return done; } }
        /// <summary>
        /// Progress only jumps from 0 to 1 when the task ends, unlike Unity, which reports the
        /// fraction downloaded so far.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }
        public float uploadProgress { get { return done ? 1f : 0f; } }
        public string error { get { return done ? failure : null; } }
        public byte[] bytes { get { return done ? result : new byte[0]; } }
        public int bytesDownloaded { get { return bytes.Length; } }
        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                if (!t.LoadImage(bytes)) { t.Resize(8, 8); }
                return t;
            }
        }
        /// <summary>
        /// Disposing does nothing here, unlike Unity, whose Dispose aborts a running download and
        /// releases it.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>Public fields in declaration order, compact.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers =
                {
                    info =>
                    {
                        if (info.Kind != JsonTypeInfoKind.Object) return;
                        // Only public instance fields survive, because the default resolver sees
                        // only public members, unlike Unity, which also serializes private fields
                        // marked SerializeField.
                        foreach (JsonPropertyInfo p in info.Properties.ToArray())
                            if (!(p.AttributeProvider is FieldInfo f) || f.IsStatic || f.IsNotSerialized) info.Properties.Remove(p);
                    }
                }
            }
        };
        static readonly JsonSerializerOptions pretty = new JsonSerializerOptions(options) { WriteIndented = true };

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : options);
        }
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            // An empty string gives null here, unlike Unity, which reports a parse error.
            if (string.IsNullOrEmpty(json)) return null;
            return JsonSerializer.Deserialize(json, type, options);
        }
    }
}
