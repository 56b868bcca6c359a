using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace DralaTec.Tests.Harness
{
    /// <summary>
    /// The Web API stand-in (stubs/WebApi's build output) as a child process on a free loopback
    /// port, with its own copy of the seed; killed on Dispose. The app reaches it through a relay
    /// (Url) that can be cut (Offline), as a phone loses the server without the server losing its
    /// sessions.
    /// </summary>
    public sealed class WebApi : IDisposable
    {
        static readonly string Dll = typeof(WebApi).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "WebApiDll").Value;

        readonly string seedPath;
        readonly int port;
        readonly StringBuilder output = new StringBuilder();
        readonly TcpListener relay;
        readonly List<TcpClient> connections = new List<TcpClient>();
        Process process;
        bool offline;

        /// <summary>Starts the stand-in; seedEdit may change its seed (stubs/WebApi/seed.json) first.</summary>
        public WebApi(Action<JsonObject> seedEdit = null)
        {
            seedPath = Path.Combine(Path.GetTempPath(), "dralatec-seed-" + Guid.NewGuid().ToString("N") + ".json");
            File.Copy(Path.Combine(Path.GetDirectoryName(Dll), "seed.json"), seedPath);
            EditSeed(seedEdit);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Start();
            relay = new TcpListener(IPAddress.Loopback, 0);
            relay.Start();
            new Thread(Relay) { IsBackground = true, Name = "relay" }.Start();
        }

        /// <summary>The address the app is given (AppConfig.WebAPIUrl), ending in "/": the relay.</summary>
        public string Url => $"http://127.0.0.1:{((IPEndPoint)relay.LocalEndpoint).Port}/";

        /// <summary>The server itself, ending in "/".</summary>
        public string ServerUrl => $"http://127.0.0.1:{port}/";

        /// <summary>While true the relay refuses the app (open connections are cut): the server is unreachable.</summary>
        public bool Offline
        {
            get { return offline; }
            set
            {
                lock (connections)
                {
                    offline = value;
                    if (!value) return;
                    foreach (var c in connections) c.Close();
                    connections.Clear();
                }
            }
        }

        /// <summary>What the server printed so far (e.g. the exceptions the app reported to api/Exception).</summary>
        public string Output
        {
            get { lock (output) return output.ToString(); }
        }

        /// <summary>
        /// A new server process on the same port (seedEdit may change the seed first): the store
        /// starts afresh and every session is forgotten.
        /// </summary>
        public void Restart(Action<JsonObject> seedEdit = null)
        {
            Kill();
            EditSeed(seedEdit);
            Start();
        }

        void EditSeed(Action<JsonObject> seedEdit)
        {
            if (seedEdit == null) return;
            var seed = JsonNode.Parse(File.ReadAllText(seedPath)).AsObject();
            seedEdit(seed);
            File.WriteAllText(seedPath, seed.ToJsonString());
        }

        void Relay()
        {
            while (true)
            {
                TcpClient app;
                try
                {
                    app = relay.AcceptTcpClient();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                TcpClient server = null;
                lock (connections)
                {
                    if (!offline)
                    {
                        try
                        {
                            server = new TcpClient(IPAddress.Loopback.ToString(), port);
                            connections.Add(app);
                            connections.Add(server);
                        }
                        catch (SocketException)
                        {
                        }
                    }
                }
                if (server == null)
                {
                    app.Close();
                    continue;
                }
                Pipe(app, server);
                Pipe(server, app);
            }
        }

        static void Pipe(TcpClient from, TcpClient to)
        {
            new Thread(() =>
            {
                try
                {
                    from.GetStream().CopyTo(to.GetStream());
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                }
                from.Close();
                to.Close();
            }) { IsBackground = true }.Start();
        }

        void Start()
        {
            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            foreach (var arg in new[] { Dll, "--urls", ServerUrl.TrimEnd('/'), "--seed", seedPath })
                info.ArgumentList.Add(arg);
            process = Process.Start(info);
            process.OutputDataReceived += (_, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (_, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            using (var http = new HttpClient())
            {
                var sw = Stopwatch.StartNew();
                while (true)
                {
                    try
                    {
                        if (http.GetAsync(ServerUrl + "api/Session/IsUpdateRequired?platform=Android&versionName=1&versionNumber=1").Result.IsSuccessStatusCode)
                            return;
                    }
                    catch (AggregateException)
                    {
                    }
                    if (process.HasExited || sw.Elapsed > TimeSpan.FromSeconds(30))
                        throw new InvalidOperationException("The Web API stand-in did not start:\n" + Output);
                    Thread.Sleep(100);
                }
            }
        }

        void Kill()
        {
            if (process == null) return;
            try
            {
                if (!process.HasExited)
                {
                    process.Kill(true);
                    process.WaitForExit(10000);
                }
            }
            catch (InvalidOperationException)
            {
            }
            process.Dispose();
            process = null;
        }

        /// <summary>Signs in as the user (seed password) and GETs the route; the JSON answer.</summary>
        public JsonNode Get(string login, string route) => Send(login, HttpMethod.Get, route, null);

        /// <summary>Signs in as the user (seed password) and POSTs the JSON to the route; the JSON answer.</summary>
        public JsonNode Post(string login, string route, JsonNode body) => Send(login, HttpMethod.Post, route, body);

        JsonNode Send(string login, HttpMethod method, string route, JsonNode body)
        {
            using (var http = new HttpClient())
            {
                var logOn = JsonNode.Parse(http.PostAsync(ServerUrl + "api/Session/LogOn",
                    new StringContent(new JsonObject { ["Username"] = login, ["Password"] = "Passw0rd" }.ToJsonString(), Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result);
                var key = Convert.ToBase64String(Encoding.ASCII.GetBytes(logOn["LoginName"] + ":" + logOn["SessionKey"]));
                var request = new HttpRequestMessage(method, ServerUrl + route);
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", key);
                if (body != null) request.Content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json");
                var response = http.SendAsync(request).Result;
                var text = response.Content.ReadAsStringAsync().Result;
                if (!response.IsSuccessStatusCode) throw new InvalidOperationException($"{method} {route}: {(int)response.StatusCode} {text}");
                return JsonNode.Parse(text);
            }
        }

        public void Dispose()
        {
            relay.Stop();
            Offline = true;
            Kill();
            File.Delete(seedPath);
        }
    }
}
