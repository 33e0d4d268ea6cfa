// Stand-in for the game's server: the JSON-over-HTTP API (request and answer AES-encoded with the project's
// FGCrypt), the asset bundles as zips of src/Bundles/<Name>/, over an in-memory account store.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        public int Port { get; private set; }
        public string Root { get; private set; }
        public Store Store { get; private set; }

        private HttpListener listener;
        private readonly Dictionary<string, Func<Request, JObject>> commands = new Dictionary<string, Func<Request, JObject>>();
        private readonly object gate = new object();

        public Server(string root, string storePath)
        {
            Root = root;
            Store = new Store(storePath);
            RegisterCommands();
        }

        /// <summary>The repository root: the first folder up from here that holds src/Bundles, else the one this was built from.</summary>
        public static string FindRoot(string from)
        {
            for (var dir = new DirectoryInfo(from); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, "src", "Bundles")))
                    return dir.FullName;
            }
            foreach (var a in typeof(Server).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyMetadataAttribute), false))
            {
                var meta = (System.Reflection.AssemblyMetadataAttribute)a;
                if (meta.Key == "RepoRoot")
                    return Path.GetFullPath(meta.Value);
            }
            throw new DirectoryNotFoundException("src/Bundles not found above " + from);
        }

        public void Start(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
            StartSockets();
        }

        public void Stop()
        {
            var l = listener;
            listener = null;
            if (l != null)
                l.Close();
            StopSockets();
        }

        private void Listen()
        {
            var l = listener;
            while (l != null && l.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = l.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            byte[] answer;
            string path = context.Request.Url.AbsolutePath;
            try
            {
                if (path.StartsWith("/bundles/"))
                {
                    answer = Bundle(Path.GetFileName(path));
                    if (answer == null)
                        context.Response.StatusCode = 404;
                }
                else if (path.StartsWith("/banners/"))
                {
                    answer = Convert.FromBase64String(BlankPng);
                }
                else if (path.EndsWith("/json_protocol.aspx"))
                {
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    answer = Encoding.UTF8.GetBytes(Api(body));
                }
                else
                {
                    answer = new byte[0];
                    context.Response.StatusCode = 404;
                }
            }
            catch (Exception e)
            {
                System.Console.Error.WriteLine("server: " + e);
                answer = Encoding.UTF8.GetBytes(e.Message);
                context.Response.StatusCode = 500;
            }
            try
            {
                context.Response.ContentLength64 = answer == null ? 0 : answer.Length;
                if (answer != null)
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>One API call: decrypt, run the command against the store, encrypt the answer.</summary>
        public string Api(string body)
        {
            var json = JObject.Parse(FGCrypt.AesDecryptBase64(body, FGCrypt.ENCRYPTAPIKEY));
            JObject answer;
            lock (gate)
            {
                answer = Call(json);
                Store.Save();
            }
            return FGCrypt.AesEncryptBase64(answer.ToString(Newtonsoft.Json.Formatting.None), FGCrypt.DECRYPTAPIKEY);
        }

        public JObject Call(JObject json)
        {
            Request request;
            Func<Request, JObject> command;
            JObject answer;
            try
            {
                request = new Request(this, json);
                if (!commands.TryGetValue(CommandName(request.Cmd), out command))
                    throw new ApiError(600, "unknown command " + request.Cmd);
                answer = command(request) ?? new JObject();
            }
            catch (ApiError e)
            {
                return new JObject { ["res_result"] = new JObject { ["result"] = false, ["err_code"] = e.Code, ["err_msg"] = e.Message } };
            }
            answer["res_result"] = new JObject { ["result"] = true, ["err_code"] = 0, ["err_msg"] = "" };
            if (request.Account != null)
            {
                AfterCommand(request.Account);
                answer["sync_result"] = request.Account.TakeSync();
            }
            return answer;
        }

        /// <summary>The command a CMD names: the longest registered name it is, or ends with after a '_'.
        /// The code puts the game's prefix before most names, spelt in more than one way.</summary>
        private string CommandName(string cmd)
        {
            string best = null;
            foreach (var name in commands.Keys)
            {
                if ((cmd == name || cmd.EndsWith("_" + name)) && (best == null || name.Length > best.Length))
                    best = name;
            }
            return best ?? cmd;
        }

        /// <summary>What follows every command of a session (ApiMain.cs: the achievements it made achieved).</summary>
        partial void AfterCommand(Account account);

        private void On(string cmd, Func<Request, JObject> handler)
        {
            commands[cmd] = handler;
        }

        /// <summary>GET /banners/NAME: the banner images the answers name are blank, as all art is (a 1x1 PNG).</summary>
        private const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";

        /// <summary>GET /bundles/NAME_Android.unity3d: the folder src/Bundles/NAME as a zip.</summary>
        private byte[] Bundle(string file)
        {
            const string suffix = "_Android.unity3d";
            if (!file.EndsWith(suffix))
                return null;
            string dir = Path.Combine(Root, "src", "Bundles", file.Substring(0, file.Length - suffix.Length));
            if (!Directory.Exists(dir))
                return null;
            var memory = new MemoryStream();
            using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
            {
                foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                {
                    if (Path.GetFileName(f) == ".keep")
                        continue;
                    var entry = zip.CreateEntry(Path.GetRelativePath(dir, f).Replace('\\', '/'));
                    using (var s = entry.Open())
                    {
                        byte[] data = File.ReadAllBytes(f);
                        s.Write(data, 0, data.Length);
                    }
                }
            }
            return memory.ToArray();
        }
    }

    public class ApiError : Exception
    {
        public int Code;

        public ApiError(int code, string message) : base(message)
        {
            Code = code;
        }
    }
}
