// Stand-in for the Unity engine's WWW, AssetBundle and TextAsset.
//
// WWW finishes at once (synchronously). It reads file:// paths, jar:file://<dataPath>!/assets/<p>
// from the unpacked APK folder <dataPath>/assets/<p>, and http(s) through HttpClient (offline it
// ends with an error; Host.Servers can point a server the code names at this machine).
//
// AssetBundle here is a plain container of this stand-in's own, not Unity's format:
//   the line "STANDIN-ASSETBUNDLE 1", then per entry the line "<kind> <length> <name>", the
//   <length> bytes of its body and a newline. Kinds:
//     text    - a TextAsset whose bytes are the body;
//     texture - a Texture2D decoded from the body (PNG or JPEG);
//     model   - a GameObject hierarchy: the body has one line per object, "<path> [MeshRenderer]",
//               the path's parts joined by '/', the first line naming the root; a MeshRenderer
//               line also gets a MeshFilter.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public byte[] bytes { get; }
        public string text => Encoding.UTF8.GetString(bytes);
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text)) { }
        internal TextAsset(byte[] data) { bytes = data; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundle : Object
    {
        public const string Magic = "STANDIN-ASSETBUNDLE 1";
        readonly List<Object> assets = new List<Object>();

        public Object[] LoadAllAssets() => assets.ToArray();
        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) =>
            new AssetBundleCreateRequest { assetBundle = Parse(binary), isDone = true };

        /// <summary>Writes a bundle in the format above; entries are (kind, name, body).</summary>
        public static byte[] Build(IEnumerable<(string kind, string name, byte[] body)> entries)
        {
            var ms = new MemoryStream();
            void Line(string s) { var b = Encoding.UTF8.GetBytes(s + "\n"); ms.Write(b, 0, b.Length); }
            Line(Magic);
            foreach (var (kind, name, body) in entries)
            {
                Line(kind + " " + body.Length + " " + name);
                ms.Write(body, 0, body.Length);
                Line("");
            }
            return ms.ToArray();
        }

        internal static AssetBundle Parse(byte[] data)
        {
            if (data == null) return null;
            int pos = 0;
            string ReadLine()
            {
                int end = Array.IndexOf(data, (byte)'\n', pos);
                if (end < 0) return null;
                string s = Encoding.UTF8.GetString(data, pos, end - pos);
                pos = end + 1;
                return s;
            }
            if (ReadLine() != Magic) return null;
            var bundle = new AssetBundle();
            string head;
            while ((head = ReadLine()) != null && head.Length > 0)
            {
                string[] parts = head.Split(new[] { ' ' }, 3);
                if (parts.Length < 3 || !int.TryParse(parts[1], out int len) || pos + len > data.Length) return null;
                byte[] body = new byte[len];
                Array.Copy(data, pos, body, 0, len);
                pos += len + 1;
                Object asset = parts[0] switch
                {
                    "text" => new TextAsset(body),
                    "texture" => Texture(body),
                    "model" => Model(Encoding.UTF8.GetString(body)),
                    _ => null,
                };
                if (asset == null) return null;
                asset.name = parts[2];
                bundle.assets.Add(asset);
            }
            return bundle;
        }

        static Texture2D Texture(byte[] body)
        {
            var t = new Texture2D(2, 2);
            return t.LoadImage(body) ? t : null;
        }

        static GameObject Model(string body)
        {
            var byPath = new Dictionary<string, GameObject>();
            GameObject root = null;
            foreach (var raw in body.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0) continue;
                string[] parts = line.Split(' ');
                string path = parts[0];
                int slash = path.LastIndexOf('/');
                var go = new GameObject(path.Substring(slash + 1), true);
                if (parts.Contains("MeshRenderer")) { go.AddComponent<MeshFilter>(); go.AddComponent<MeshRenderer>(); }
                if (slash >= 0 && byPath.TryGetValue(path.Substring(0, slash), out var parent)) go.transform.SetParent(parent.transform, false);
                else if (root == null) root = go;
                byPath[path] = go;
            }
            return root;
        }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public string url { get; }
        public byte[] bytes { get; } = new byte[0];
        public string error { get; }
        public bool isDone => true;

        public WWW(string url)
        {
            this.url = url;
            try
            {
                if (url.StartsWith("http://") || url.StartsWith("https://"))
                {
                    string target = url;
                    foreach (var server in Host.Servers)
                        if (url.StartsWith(server.Key)) target = server.Value + url.Substring(server.Key.Length);
                    var resp = http.GetAsync(target).GetAwaiter().GetResult();
                    if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    else bytes = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                }
                else
                {
                    string path = LocalPath(url);
                    if (path == null || !File.Exists(path)) error = "Couldn't open file " + (path ?? url);
                    else bytes = File.ReadAllBytes(path);
                }
            }
            catch (Exception e)
            {
                error = e.InnerException?.Message ?? e.Message;
            }
        }

        static string LocalPath(string url)
        {
            if (url.StartsWith("jar:file://"))
            {
                int bang = url.IndexOf("!/");
                if (bang < 0) return null;
                return url.Substring("jar:file://".Length, bang - "jar:file://".Length) + "/" + url.Substring(bang + 2);
            }
            if (url.StartsWith("file://")) return "/" + url.Substring("file://".Length).TrimStart('/');
            return null;
        }

        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        /// <summary>A new texture from the image bytes; null when they are no image.</summary>
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                return error == null && t.LoadImage(bytes) ? t : null;
            }
        }

        public AssetBundle assetBundle => error == null ? AssetBundle.Parse(bytes) : null;

        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);

        public void Dispose() { }
    }
}
