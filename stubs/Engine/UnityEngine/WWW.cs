// Stand-in for the Unity engine (UnityEngine.WWW), written from the project's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    // A real request, started when the WWW is made and carried out off the main thread:
    //  - http and https urls go out with System.Net.Http (a POST when there is post data), the url's
    //    host first looked up in EngineHost.HostMap ("game.example" -> "127.0.0.1:5123");
    //  - file:// urls and plain local paths are read from disk.
    // The main thread sees it finished from the next frame on: isDone is false in the frame the WWW
    // was made and true in every later one (the first look then waits for the request to end), so a
    // run gives the same frames each time. error is null on success and the reason otherwise (a
    // status other than 2xx gives "404 Not Found" and so on, with the body still in bytes).
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private const int TimeoutSeconds = 60;
        private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false })
        {
            Timeout = TimeSpan.FromSeconds(TimeoutSeconds),
        };

        private readonly int m_StartFrame;
        private readonly string m_CacheFile;          // LoadFromCacheOrDownload keeps the bundle here
        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private readonly Task<Response> m_Task;
        private Response m_Response;
        private AssetBundle m_AssetBundle;
        private bool m_AssetBundleRead;

        private sealed class Response
        {
            internal byte[] bytes = new byte[0];
            internal string error;
        }

        public WWW(string url)
            : this(url, null, null, null)
        {
        }

        public WWW(string url, byte[] postData)
            : this(url, postData, null, null)
        {
        }

        // readFile: answer from this local file instead of the url; cacheFile: where a good download
        // is kept (LoadFromCacheOrDownload).
        private WWW(string url, byte[] postData, string readFile, string cacheFile)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }
            m_StartFrame = Time.frameCount;
            m_CacheFile = cacheFile;
            CancellationToken token = m_Cancel.Token;
            if (readFile != null)
            {
                m_Task = Task.Run(() => ReadFile(readFile));
                return;
            }
            string path = LocalPath(url);
            if (path != null)
            {
                m_Task = Task.Run(() => ReadFile(path));
                return;
            }
            string target = MapHost(url);
            if (target == null)
            {
                Response bad = new Response();
                bad.error = "<url> malformed";
                m_Task = Task.FromResult(bad);
                return;
            }
            m_Task = Task.Run(() => Fetch(target, postData, token));
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public bool isDone
        {
            get { return Finish(); }
        }

        public float progress
        {
            get { return isDone ? 1f : 0f; }
        }

        // null while running and on success.
        public string error
        {
            get { return Finish() ? m_Response.error : null; }
        }

        public byte[] bytes
        {
            get { return Ready().bytes; }
        }

        // A new blank texture of the image's size (PNG or JPEG), or null when the data is no image.
        public Texture2D texture
        {
            get
            {
                int width, height;
                if (!ImageCodec.TryReadSize(Ready().bytes, out width, out height))
                {
                    return null;
                }
                return new Texture2D(width, height);
            }
        }

        // The data read as an asset bundle (a zip archive); null on error or when it is no bundle.
        public AssetBundle assetBundle
        {
            get
            {
                Response response = Ready();
                if (!m_AssetBundleRead)
                {
                    m_AssetBundleRead = true;
                    if (response.error == null)
                    {
                        m_AssetBundle = AssetBundle.LoadFromMemory(response.bytes);
                    }
                }
                return m_AssetBundle;
            }
        }

        public void Dispose()
        {
            m_Cancel.Cancel();
        }

        // Form encoding: UTF-8, a space as '+'.
        public static string EscapeURL(string s)
        {
            return System.Web.HttpUtility.UrlEncode(s, Encoding.UTF8);
        }

        // The bundle at url in the given version from the cache folder (see Caching), else downloaded
        // and, when it is a bundle, kept there.
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            string file = Caching.FilePath(url, version);
            if (File.Exists(file))
            {
                return new WWW(url, null, file, null);
            }
            return new WWW(url, null, null, file);
        }

        // ---- completion, on the main thread

        private bool Finish()
        {
            if (m_Response != null)
            {
                return true;
            }
            if (Time.frameCount <= m_StartFrame)
            {
                return false;
            }
            Response response;
            try
            {
                response = m_Task.GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                response = new Response();
                response.error = e.Message;
            }
            m_Response = response;
            if (m_CacheFile != null && response.error == null)
            {
                m_AssetBundleRead = true;
                m_AssetBundle = AssetBundle.LoadFromMemory(response.bytes);
                if (m_AssetBundle != null)
                {
                    Caching.Store(m_CacheFile, response.bytes);
                }
            }
            return true;
        }

        private Response Ready()
        {
            if (!Finish())
            {
                throw new InvalidOperationException("WWW is not ready downloading yet");
            }
            return m_Response;
        }

        // ---- the request, off the main thread

        private static Response ReadFile(string path)
        {
            Response response = new Response();
            try
            {
                response.bytes = File.ReadAllBytes(path);
            }
            catch (Exception)
            {
                response.error = "Couldn't open file " + path;
            }
            return response;
        }

        private static async Task<Response> Fetch(string url, byte[] postData, CancellationToken token)
        {
            Response response = new Response();
            try
            {
                HttpRequestMessage request;
                if (postData != null)
                {
                    request = new HttpRequestMessage(HttpMethod.Post, url);
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                }
                else
                {
                    request = new HttpRequestMessage(HttpMethod.Get, url);
                }
                using (request)
                using (HttpResponseMessage answer = await client.SendAsync(request, token).ConfigureAwait(false))
                {
                    response.bytes = await answer.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                    if (!answer.IsSuccessStatusCode)
                    {
                        response.error = (int)answer.StatusCode + " " + answer.ReasonPhrase;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                response.error = token.IsCancellationRequested ? "Request aborted" : "Request timeout";
            }
            catch (Exception e)
            {
                response.error = e.Message;
            }
            return response;
        }

        // ---- urls

        // The local path for a file:// url or a plain rooted path; null for anything else.
        private static string LocalPath(string url)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = Uri.UnescapeDataString(url.Substring("file://".Length));
                if (Path.DirectorySeparatorChar == '/')
                {
                    return "/" + path.TrimStart('/');
                }
                return path.TrimStart('/');
            }
            if (url.IndexOf("://", StringComparison.Ordinal) < 0 && Path.IsPathRooted(url))
            {
                return url;
            }
            return null;
        }

        // The url with its host looked up in EngineHost.HostMap ("host:port" first, then "host");
        // null when it is no http(s) url.
        private static string MapHost(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
            {
                return null;
            }
            Dictionary<string, string> map = EngineHost.HostMap;
            string mapped = null;
            if (map != null && !map.TryGetValue(uri.Authority, out mapped))
            {
                map.TryGetValue(uri.Host, out mapped);
            }
            if (mapped == null)
            {
                return uri.AbsoluteUri;
            }
            return uri.Scheme + "://" + mapped + uri.PathAndQuery;
        }
    }
}
