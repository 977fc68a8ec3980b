// Stand-in for the cloud firmware service and the GPS assistance download hosts (not the real
// services, and no code of them). A plain HTTP server on 127.0.0.1 that answers the program's
// calls from the folder it is given:
//   POST .../get/version   {"target": T}  -> {"code":"200","result":{"path","version","target","checksum"}}
//                                            for entry T of versions.json; checksum = MD5 of the file
//                                            (upper-case hex, as FirmwareManager.checkMD5); else code "404".
//   POST .../generateLink  {"path": P}    -> {"code":"200","result":{"url": <base>/P}} if file P exists; else "404".
//   GET  /P (query ignored)               -> the bytes of file P under the folder; else 404.
// versions.json: { "<target>": { "version": "1.4.0", "file": "FWDB5031.zip" }, ... }
// The Authorization header is not checked. Run alone: FirmwareService.exe <folder> [port]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FirmwareServiceStandIn
{
    public sealed class FirmwareService : IDisposable
    {
        private readonly string root;
        private readonly HttpListener listener = new HttpListener();
        private readonly Thread loop;

        /// <summary>"METHOD /path" of each request received, in order.</summary>
        public List<string> Requests { get; } = new List<string>();
        /// <summary>http://127.0.0.1:PORT/</summary>
        public string BaseUrl { get; }

        /// <summary>Serves <paramref name="folder"/> on 127.0.0.1; port 0 takes a free port.</summary>
        public FirmwareService(string folder, int port = 0)
        {
            root = Path.GetFullPath(folder);
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            loop = new Thread(Serve) { IsBackground = true };
            loop.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }   // stopped
                try { Answer(context); }
                catch (Exception) { context.Response.StatusCode = 500; }
                finally { context.Response.Close(); }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
            lock (Requests) Requests.Add(context.Request.HttpMethod + " " + path);
            if (context.Request.HttpMethod == "POST")
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                JObject request = JObject.Parse(body);
                object answer = path.EndsWith("/get/version") ? Version((string)request["target"])
                              : path.EndsWith("/generateLink") ? Link((string)request["path"])
                              : null;
                if (answer == null) { context.Response.StatusCode = 404; return; }
                Write(context, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer)), "application/json");
                return;
            }
            string file = FileOf(path.TrimStart('/'));
            if (file == null) { context.Response.StatusCode = 404; return; }
            Write(context, File.ReadAllBytes(file), "application/octet-stream");
        }

        private object Version(string target)
        {
            string versions = Path.Combine(root, "versions.json");
            JObject entry = target != null && File.Exists(versions) ? JObject.Parse(File.ReadAllText(versions))[target] as JObject : null;
            string file = entry == null ? null : FileOf((string)entry["file"]);
            if (file == null)
                return new { code = "404", result = new { } };
            return new
            {
                code = "200",
                result = new { path = (string)entry["file"], version = (string)entry["version"], target, checksum = Md5(file) },
            };
        }

        private object Link(string path)
        {
            if (path == null || FileOf(path) == null)
                return new { code = "404", result = new { } };
            return new { code = "200", result = new { url = BaseUrl + Uri.EscapeUriString(path) } };
        }

        /// <summary>The full name of a file under the folder, or null (missing, or outside the folder).</summary>
        private string FileOf(string relative)
        {
            if (string.IsNullOrEmpty(relative) || relative.Split('/', '\\').Contains(".."))
                return null;
            string full = Path.Combine(root, relative.Replace('/', Path.DirectorySeparatorChar));
            return File.Exists(full) ? full : null;
        }

        private static string Md5(string file)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(file))
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToUpperInvariant();
        }

        private static void Write(HttpListenerContext context, byte[] data, string type)
        {
            context.Response.ContentType = type;
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
            loop.Join(5000);
        }

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: FirmwareService.exe <folder> [port]");
                return 2;
            }
            using (var service = new FirmwareService(args[0], args.Length > 1 ? int.Parse(args[1]) : 0))
            {
                Console.WriteLine("serving " + args[0] + " at " + service.BaseUrl + " (Enter stops)");
                Console.ReadLine();
            }
            return 0;
        }
    }
}
