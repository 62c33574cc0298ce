// Stand-in for the app's resource server: answers the target list and model info (signed requests)
// and serves target pictures, previews and model bundles from a data folder, on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace ResourceServerStandIn
{
    public class ResourceServer : IDisposable
    {
        private readonly string dataDir;
        private readonly HttpListener listener = new HttpListener();

        public string BaseUrl { get; }

        public ResourceServer(string dataDir, int port = 0)
        {
            this.dataDir = Path.GetFullPath(dataDir);
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "ResourceServer" }.Start();
        }

        public void Dispose()
        {
            try { listener.Close(); } catch (ObjectDisposedException) { }
        }

        private void Loop()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; } // closed
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            int status;
            byte[] body = null;
            string type = "application/json; charset=utf-8";
            try
            {
                if (ctx.Request.HttpMethod != "GET") status = 404;
                else if (path == "/effect/targetImage" || path == "/effect/modelRequest")
                {
                    var q = ctx.Request.QueryString;
                    if (!SignatureOk(q["t"], q["n"], q["s"])) status = 403;
                    else
                    {
                        string json = path == "/effect/targetImage" ? TargetList() : ModelInfo(q["id"]);
                        status = json == null ? 404 : 200;
                        if (json != null) body = Encoding.UTF8.GetBytes(json);
                    }
                }
                else if (path.StartsWith("/files/"))
                {
                    string file = Resolve(Uri.UnescapeDataString(path.Substring(7)));
                    status = file != null && File.Exists(file) ? 200 : 404;
                    if (status == 200) { body = File.ReadAllBytes(file); type = "application/octet-stream"; }
                }
                else status = 404;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("ResourceServer error: " + e.Message);
                status = 500;
                body = null;
            }
            Console.WriteLine(ctx.Request.HttpMethod + " " + path + " " + status);
            Console.Out.Flush();
            try
            {
                ctx.Response.StatusCode = status;
                if (body != null)
                {
                    ctx.Response.ContentType = type;
                    ctx.Response.ContentLength64 = body.Length;
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                }
                ctx.Response.Close();
            }
            catch (Exception) { } // client went away
        }

        // The app's Encryption.Get: s = md5(md5((t + t[..n]) twice).lower), hex lower case.
        private static bool SignatureOk(string t, string n, string s)
        {
            if (string.IsNullOrEmpty(t) || s == null || !int.TryParse(n, out int k) || k < 1 || k >= t.Length)
                return false;
            string os = t + t.Substring(0, k);
            os += os;
            return s == Md5Hex(Md5Hex(os).ToLowerInvariant());
        }

        private static string Md5Hex(string text) =>
            Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();

        // Full path of a data-relative path, or null when it leaves the data folder.
        private string Resolve(string rel)
        {
            string full = Path.GetFullPath(Path.Combine(dataDir, rel));
            return full.StartsWith(dataDir + Path.DirectorySeparatorChar) ? full : null;
        }

        private List<Dictionary<string, string>> Read(string name) =>
            JsonSerializer.Deserialize<List<Dictionary<string, string>>>(File.ReadAllText(Path.Combine(dataDir, name)));

        private string FileUrl(string rel) => BaseUrl + "/files/" + rel.Replace('\\', '/');

        private string Size(string rel) => new FileInfo(Resolve(rel)).Length.ToString();

        private string TargetList()
        {
            var sb = new StringBuilder("[");
            foreach (var t in Read("targets.json"))
            {
                if (sb.Length > 1) sb.Append(',');
                string preview = t.GetValueOrDefault("PreviewImage") ?? "";
                bool hasPreview = preview != "";
                Object(sb,
                    "Id", t["Id"], "Type", t["Type"], "CnName", t["CnName"], "EnName", t["EnName"], "LaName", t["LaName"],
                    "TargetImageUrl", FileUrl(t["TargetImage"]), "TargetImageSize", Size(t["TargetImage"]),
                    "TargetImageVersion", t["TargetImageVersion"],
                    "PreviewImageUrl", hasPreview ? FileUrl(preview) : "",
                    "PreviewImageSize", hasPreview ? Size(preview) : "0",
                    "PreviewImageVersion", hasPreview ? t["PreviewImageVersion"] : "");
            }
            return sb.Append(']').ToString();
        }

        private string ModelInfo(string id)
        {
            foreach (var m in Read("models.json"))
            {
                if (m["Id"] != id) continue;
                string rel = "models/" + m["Name"] + "/model.data";
                var sb = new StringBuilder();
                Object(sb, "Id", m["Id"], "Name", m["Name"], "Version", m["Version"], "Url", FileUrl(rel), "Size", Size(rel));
                return sb.ToString();
            }
            return null;
        }

        // Compact JSON object of string pairs, escaped as LitJson's JsonWriter does.
        private static void Object(StringBuilder sb, params string[] pairs)
        {
            sb.Append('{');
            for (int i = 0; i < pairs.Length; i += 2)
            {
                if (i > 0) sb.Append(',');
                Str(sb, pairs[i]);
                sb.Append(':');
                Str(sb, pairs[i + 1]);
            }
            sb.Append('}');
        }

        private static void Str(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c >= 32 && c <= 126) sb.Append(c);
                        else sb.Append("\\u").Append(((int)c).ToString("X4"));
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
