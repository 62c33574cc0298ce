// Stand-in for the Unity engine: Resources, asset bundles, text views (prefabs) and Instantiate's copying.
// A view is text, one line per object: "Panel/BtnQrCode: Button Image [tag=X] [inactive] [pos=x,y,z] [Type.member=value]".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity asset loading. Resources.Load looks for files in a Resources folder beside
    /// the app and picks a loader by file extension. AssetBundle reads a zip of text views, and
    /// View builds GameObject hierarchies from those views. Cloner carries out Instantiate by
    /// copying a hierarchy and pointing references inside it at the copies.
    /// </summary>
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        /// <summary>
        /// Gives the UTF-8 encoding of the text, so for a binary file it is not the file's own
        /// bytes, as Unity's TextAsset.bytes would be.
        /// </summary>
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = path + "|" + systemTypeInstance.Name;
            if (cache.TryGetValue(key, out Object found) && found) return found;
            string file = Directory.Exists(Path.GetDirectoryName(Path.Combine(Root, path)))
                ? Directory.GetFiles(Path.GetDirectoryName(Path.Combine(Root, path)), Path.GetFileName(path) + ".*")
                    .FirstOrDefault(f => Matches(f, systemTypeInstance)) : null;
            if (file == null) return null;
            Object asset = LoadFile(file);
            cache[key] = asset;
            return asset;
        }

        static bool Matches(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (type == typeof(Object)) return true;
            if (type == typeof(GameObject)) return ext == ".prefab";
            if (type == typeof(AudioClip)) return ext == ".wav";
            if (type == typeof(Shader)) return ext == ".shader";
            if (type == typeof(Texture2D) || type == typeof(Texture)) return ext == ".png" || ext == ".jpg";
            // Any file matches TextAsset here, whatever its extension, while Unity only makes
            // TextAssets from files imported as text. Any type not listed above, such as Sprite or
            // Material, never matches, so Load gives null where Unity would load the asset.
            return type == typeof(TextAsset);
        }

        static Object LoadFile(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".prefab": return View.Parse(File.ReadAllText(file), name);
                case ".wav": return AudioClip.FromWav(File.ReadAllBytes(file), name);
                case ".shader": return new Shader { name = name };
                case ".png":
                case ".jpg":
                    Texture2D t = new Texture2D(2, 2) { name = name };
                    t.LoadImage(File.ReadAllBytes(file));
                    return t;
                default: return new TextAsset(File.ReadAllText(file)) { name = name };
            }
        }

        /// <summary>
        /// Finishes at once and frees nothing, unlike Unity, which unloads assets that are no
        /// longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return AsyncOperation.Done(); }
        /// <summary>
        /// Empty body: Unity frees the asset here, this stub does nothing.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    /// <summary>An asset bundle: a zip file of view (.prefab) entries.</summary>
    public class AssetBundle : Object
    {
        readonly Dictionary<string, string> entries = new Dictionary<string, string>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            AssetBundle bundle = new AssetBundle { name = Path.GetFileName(path) };
            using (ZipArchive zip = ZipFile.OpenRead(path))
                foreach (ZipArchiveEntry e in zip.Entries)
                    using (StreamReader r = new StreamReader(e.Open()))
                        bundle.entries[e.FullName.ToLowerInvariant()] = r.ReadToEnd();
            return bundle;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            // Loads synchronously and returns a request that is already done, whereas Unity's
            // request completes on a later frame.
            return new AssetBundleCreateRequest { assetBundle = LoadFromFile(path), done = true, progress = 1f };
        }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
        /// <summary>
        /// The type argument is ignored and each call parses a new hierarchy from the entry text,
        /// while Unity filters by type and returns the same loaded asset on repeated calls.
        /// </summary>
        public Object LoadAsset(string name, Type type)
        {
            string key = name.ToLowerInvariant();
            string entry = entries.Keys.FirstOrDefault(k => k == key || k == key + ".prefab" || Path.GetFileNameWithoutExtension(k) == key);
            return entry == null ? null : View.Parse(entries[entry], Path.GetFileNameWithoutExtension(entry));
        }
        /// <summary>
        /// Only marks the bundle destroyed and ignores the argument, whereas Unity, given true,
        /// also destroys the objects loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
    }

    /// <summary>Builds an asset GameObject hierarchy from the text view format.</summary>
    internal static class View
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static GameObject Parse(string text, string name)
        {
            GameObject root = new GameObject(name, true, null);
            var lines = new List<KeyValuePair<GameObject, List<string>>>();
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                int colon = line.IndexOf(':');
                string path = colon < 0 ? line : line.Substring(0, colon).Trim();
                string rest = colon < 0 ? "" : line.Substring(colon + 1);
                GameObject go = path == "." ? root : Ensure(root, path);
                List<string> attrs = new List<string>();
                int i = 0;
                while (i < rest.Length)
                {
                    if (char.IsWhiteSpace(rest[i])) { i++; continue; }
                    if (rest[i] == '[')
                    {
                        int end = rest.IndexOf(']', i);
                        if (end < 0) end = rest.Length;
                        attrs.Add(rest.Substring(i + 1, end - i - 1));
                        i = end + 1;
                        continue;
                    }
                    int stop = i;
                    while (stop < rest.Length && !char.IsWhiteSpace(rest[stop]) && rest[stop] != '[') stop++;
                    AddComponent(go, rest.Substring(i, stop - i));
                    i = stop;
                }
                lines.Add(new KeyValuePair<GameObject, List<string>>(go, attrs));
            }
            foreach (var entry in lines)
                foreach (string attr in entry.Value) Apply(root, entry.Key, attr);
            return root;
        }

        static GameObject Ensure(GameObject root, string path)
        {
            Transform t = root.transform;
            foreach (string part in path.Split('/'))
            {
                Transform next = t.Find(part);
                if (next == null)
                {
                    GameObject child = new GameObject(part, true, t is RectTransform ? new[] { typeof(RectTransform) } : null);
                    child.transform.parentTransform = t;
                    t.children.Add(child.transform);
                    next = child.transform;
                }
                t = next;
            }
            return t.gameObject;
        }

        internal static Type FindType(string name)
        {
            lock (types)
            {
                if (types.TryGetValue(name, out Type found)) return found;
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] all;
                    try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(x => x != null).ToArray(); }
                    found = all.FirstOrDefault(x => (x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x) && !x.IsAbstract);
                    if (found != null) break;
                }
                types[name] = found;
                return found;
            }
        }

        static void AddComponent(GameObject go, string typeName)
        {
            Type type = FindType(typeName);
            if (type == null) { Debug.LogError("View: unknown component " + typeName + " on " + go.name); return; }
            string ns = type.Namespace ?? "";
            if (ns == "UnityEngine.UI" || ns == "UnityEngine.EventSystems") Cloner.PromoteToRect(go);
            go.AddComponent(type);
        }

        static void Apply(GameObject root, GameObject go, string attr)
        {
            int eq = attr.IndexOf('=');
            string key = eq < 0 ? attr.Trim() : attr.Substring(0, eq).Trim();
            string value = eq < 0 ? "" : attr.Substring(eq + 1);
            switch (key)
            {
                case "inactive": go.activeSelfFlag = false; return;
                case "tag": go.tag = value.Trim(); return;
                case "layer": go.layer = int.Parse(value); return;
                case "pos": go.transform.localPosition = (Vector3)Parse(value, typeof(Vector3), root); return;
                case "rot": go.transform.localEulerAngles = (Vector3)Parse(value, typeof(Vector3), root); return;
                case "scale": go.transform.localScale = (Vector3)Parse(value, typeof(Vector3), root); return;
                case "size":
                    Cloner.PromoteToRect(go);
                    ((RectTransform)go.transform).sizeDelta = (Vector2)Parse(value, typeof(Vector2), root);
                    return;
            }
            int dot = key.IndexOf('.');
            Type type = dot < 0 ? null : FindType(key.Substring(0, dot));
            Component target = type == null ? null : go.GetComponent(type);
            if (target == null) { Debug.LogError("View: bad attribute [" + attr + "] on " + go.name); return; }
            SetMember(target, key.Substring(dot + 1), value, root);
        }

        internal static void SetMember(object target, string member, string value, GameObject root)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                FieldInfo f = t.GetField(member, flags);
                if (f != null) { f.SetValue(target, Parse(value, f.FieldType, root)); return; }
                PropertyInfo p = t.GetProperty(member, flags);
                if (p != null && p.CanWrite) { p.SetValue(target, Parse(value, p.PropertyType, root)); return; }
            }
            Debug.LogError("View: no member " + member + " on " + target.GetType().Name);
        }

        internal static object Parse(string value, Type type, GameObject root)
        {
            float[] F()
            {
                return value.Split(',').Select(s => float.Parse(s.Trim(), CultureInfo.InvariantCulture)).ToArray();
            }
            if (type == typeof(string)) return value;
            if (type == typeof(int)) return int.Parse(value.Trim(), CultureInfo.InvariantCulture);
            if (type == typeof(float)) return float.Parse(value.Trim(), CultureInfo.InvariantCulture);
            if (type == typeof(bool)) return bool.Parse(value.Trim());
            if (type.IsEnum) return Enum.Parse(type, value.Trim());
            if (type == typeof(Vector2)) { float[] v = F(); return new Vector2(v[0], v[1]); }
            if (type == typeof(Vector3)) { float[] v = F(); return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0); }
            if (type == typeof(Color)) { float[] v = F(); return new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1); }
            if (typeof(Object).IsAssignableFrom(type))
            {
                Transform t = value.Trim() == "." ? root.transform : root.transform.Find(value.Trim());
                if (t == null) return null;
                return type == typeof(GameObject) ? (object)t.gameObject : t.gameObject.GetComponent(type);
            }
            throw new NotSupportedException("View value of type " + type.Name);
        }
    }

    /// <summary>Instantiate: copies a hierarchy, its components and their fields (references inside the copy point at the copies).</summary>
    internal static class Cloner
    {
        internal static void PromoteToRect(GameObject go)
        {
            if (go.transform is RectTransform) return;
            Transform old = go.transform;
            RectTransform r = new RectTransform { localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
            r.go = go;
            r.parentTransform = old.parentTransform;
            if (old.parentTransform != null) old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = r;
            foreach (Transform c in old.children) { c.parentTransform = r; r.children.Add(c); }
            go.ReplaceTransform(r);
        }

        internal static Object Clone(Object original, Transform parent, bool worldSpace)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // Unity can also instantiate other objects such as ScriptableObjects and materials;
            // this stub copies only GameObjects and components.
            if (source == null) throw new NotSupportedException("Instantiate of " + original.GetType().Name);
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyObject(source, map);
            copy.name = source.name + "(Clone)";
            if (parent != null)
            {
                Vector3 pos = source.transform.position;
                Quaternion rot = source.transform.rotation;
                copy.transform.parentTransform = parent;
                parent.children.Add(copy.transform);
                if (worldSpace) { copy.transform.position = pos; copy.transform.rotation = rot; }
            }
            foreach (var pair in map)
                if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
            foreach (GameObject g in copy.transform.SelfAndDescendants().ToList())
                foreach (Component c in g.components.ToArray())
                    if (!(c is Transform) && !c.destroyed) Engine.ComponentAdded(c);
            return map[original];
        }

        static GameObject CopyObject(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(src.name, false, src.transform is RectTransform ? new[] { typeof(RectTransform) } : null);
            copy.activeSelfFlag = src.activeSelfFlag;
            copy.tag = src.tag;
            copy.layer = src.layer;
            Transform t = copy.transform;
            t.localPosition = src.transform.localPosition;
            t.localRotation = src.transform.localRotation;
            t.localScale = src.transform.localScale;
            if (src.transform is RectTransform sr && t is RectTransform tr)
            {
                tr.sizeDelta = sr.sizeDelta; tr.anchorMin = sr.anchorMin; tr.anchorMax = sr.anchorMax; tr.pivot = sr.pivot;
            }
            map[src] = copy;
            map[src.transform] = t;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = copy;
                if (c is Behaviour b) ((Behaviour)n).SetEnabledSilently(b.enabled);
                copy.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CopyObject(child.gameObject, map);
                cc.transform.parentTransform = t;
                t.children.Add(cc.transform);
            }
            return copy;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            bool engine = src.GetType().Assembly == typeof(Object).Assembly;
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = engine || (f.IsPublic && !f.IsNotSerialized && !f.IsInitOnly) || f.IsDefined(typeof(SerializeField), false);
                    if (serialized) f.SetValue(dst, Remap(f.GetValue(src), map));
                }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object c) ? c : o;
            if (value is Events.UnityEventBase ev) return ev.CloneForInstantiate();
            if (value is Array arr)
            {
                Array copy = (Array)arr.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) list.Add(Remap(item, map));
                return list;
            }
            // Unity does not serialize dictionaries, so its copy keeps the field's initial value;
            // here the copy gets a new dictionary holding the same entries.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                return Activator.CreateInstance(type, value);
            // Other values, including instances of plain [Serializable] classes, are shared by
            // reference, whereas Unity gives the copy its own serialized instance.
            return value;
        }
    }
}
