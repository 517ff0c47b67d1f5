// Part of the stand-in of the company's server: the HTTP listener, the requests and the replies.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;

namespace RenreLioServer
{
    /// <summary>
    /// Serves {prefix}{Controller}.aspx/{Action}/{Extra}; one request at a time touches the data.
    /// </summary>
    public class Server
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _prefix;
        private readonly object _gate = new object();
        private readonly PdaController _pda;
        private readonly InstallerController _installer;
        private readonly AdminController _admin;

        public Server(string prefix, ServerData data)
        {
            _prefix = prefix;
            _listener.Prefixes.Add(prefix);
            _pda = new PdaController(data);
            _installer = new InstallerController(data);
            _admin = new AdminController(data);
        }

        /// <summary>
        /// Requests are taken with callbacks, not by a thread waiting in GetContext: Mono's listener
        /// does not wake such a thread when it closes, and a thread left waiting breaks the unloading
        /// of the tests' domain.
        /// </summary>
        public void Start()
        {
            _listener.Start();
            _listener.BeginGetContext(Accept, null);
        }

        /// <summary>
        /// Stop ends IsListening, which Close alone leaves true under Mono.
        /// </summary>
        public void Stop()
        {
            _listener.Stop();
            _listener.Close();
        }

        private void Accept(IAsyncResult next)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(next);
            }
            catch (Exception)
            {
                context = null;
            }
            try
            {
                _listener.BeginGetContext(Accept, null);
            }
            catch (Exception)
            {
                // The listener has closed: no more requests.
            }
            if (context != null)
                ThreadPool.QueueUserWorkItem(state => Serve(context));
        }

        private void Serve(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath;
            ServerReply reply;
            try
            {
                var request = ServerRequest.From(context.Request, new Uri(_prefix).AbsolutePath);
                lock (_gate)
                    reply = Route(request);
            }
            catch (ReplyException ex)
            {
                reply = ServerReply.Error(ex.Status, ex.Message);
            }
            catch (Exception ex)
            {
                reply = ServerReply.Error(500, ex.GetType().Name + ": " + ex.Message);
            }

            try
            {
                reply.WriteTo(context.Response);
            }
            catch (Exception ex)
            {
                reply.Note = (reply.Note + " (reply not sent: " + ex.Message + ")").Trim();
            }
            Console.WriteLine("{0} {1} {2} -> {3}{4}", DateTime.Now.ToString("s"), context.Request.HttpMethod, path, reply.Status,
                string.IsNullOrEmpty(reply.Note) ? "" : " " + reply.Note);
        }

        private ServerReply Route(ServerRequest request)
        {
            switch (request.Controller.ToLowerInvariant())
            {
                case "pda":
                    return _pda.Handle(request);
                case "installer":
                    return _installer.Handle(request);
                case "admin":
                    return _admin.Handle(request);
                default:
                    throw new ReplyException(404, "no such page: " + request.Controller + ".aspx");
            }
        }
    }

    public class ServerRequest
    {
        public string Controller;
        public string Action;
        public string Extra;
        public NameValueCollection Query;
        public NameValueCollection Form;

        /// <summary>
        /// A value from the URL's query first, then from the posted form.
        /// </summary>
        public string Value(string name)
        {
            return Query[name] ?? Form[name];
        }

        public static ServerRequest From(HttpListenerRequest request, string basePath)
        {
            var path = request.Url.AbsolutePath;
            if (!path.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                throw new ReplyException(404, "not under " + basePath);
            var parts = path.Substring(basePath.Length).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(Uri.UnescapeDataString).ToArray();
            if (parts.Length < 2 || !parts[0].EndsWith(".aspx", StringComparison.OrdinalIgnoreCase))
                throw new ReplyException(404, "expected {Controller}.aspx/{Action}");

            string body = "";
            if (request.HasEntityBody)
            {
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
            }

            return new ServerRequest
            {
                Controller = parts[0].Substring(0, parts[0].Length - ".aspx".Length),
                Action = parts[1],
                Extra = parts.Length > 2 ? string.Join("/", parts.Skip(2).ToArray()) : null,
                Query = HttpUtility.ParseQueryString(request.Url.Query, Encoding.UTF8),
                Form = HttpUtility.ParseQueryString(body, Encoding.UTF8)
            };
        }
    }

    public class ServerReply
    {
        public int Status = 200;
        public string ContentType;
        public byte[] Body;
        public string FileName;
        public string Note;

        /// <summary>
        /// The client reads every answer with Newtonsoft: a bool, a string, a list or an object.
        /// </summary>
        public static ServerReply Json(object value, string note = null)
        {
            return new ServerReply
            {
                ContentType = "application/json; charset=utf-8",
                Body = new UTF8Encoding(false).GetBytes(JsonConvert.SerializeObject(value)),
                Note = note
            };
        }

        /// <summary>
        /// The client takes the file name from "attachment; filename=" + name, without quotes.
        /// </summary>
        public static ServerReply File(byte[] content, string fileName, string contentType, string note = null)
        {
            return new ServerReply { ContentType = contentType, Body = content, FileName = fileName, Note = note };
        }

        public static ServerReply Error(int status, string message)
        {
            return new ServerReply
            {
                Status = status,
                ContentType = "text/plain; charset=utf-8",
                Body = new UTF8Encoding(false).GetBytes(message + "\n"),
                Note = message
            };
        }

        public void WriteTo(HttpListenerResponse response)
        {
            response.StatusCode = Status;
            response.ContentType = ContentType;
            if (FileName != null)
                response.AddHeader("Content-Disposition", "attachment; filename=" + FileName);
            var body = Body ?? new byte[0];
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.OutputStream.Close();
            response.Close();
        }
    }

    public class ReplyException : Exception
    {
        public readonly int Status;

        public ReplyException(int status, string message) : base(message)
        {
            Status = status;
        }
    }
}
