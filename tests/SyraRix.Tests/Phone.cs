using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Android.App;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyraRix.Tests
{
    /// <summary>
    /// The app started on the device in-process, driven with the device's commands. The device's
    /// data folder is this process's Personal folder, emptied for each new phone unless kept.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        public static readonly string Home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        /// <summary>The folder of the test assembly (the runner shares no AppDomain base with it).</summary>
        public static readonly string TestFolder = Path.GetDirectoryName(typeof(Phone).Assembly.Location);
        static readonly string AppFolder = Path.GetFullPath(Path.Combine(TestFolder, "../../../../../001_syrarix"));

        public Phone(bool keepData = false, int screenWidth = 480, int screenHeight = 800)
        {
            if (!keepData)
                foreach (var entry in new DirectoryInfo(Home).GetFileSystemInfos())
                    if (entry is DirectoryInfo folder) folder.Delete(true); else entry.Delete();
            Android.App.Device.Configure(typeof(SyraRixlication).Assembly, AppFolder, screenWidth, screenHeight);
            Android.App.Device.Start();
        }

        /// <summary>Runs one device command and answers the screen it leaves, toasts included.</summary>
        public string Do(string command)
        {
            global::Device.Program.Execute(command);
            return Screen;
        }

        public string Screen
        {
            get
            {
                var text = new StringWriter();
                global::Device.Program.Print(text);
                return text.ToString();
            }
        }

        public string Top => Android.App.Device.CurrentActivity?.GetType().Name;

        /// <summary>A new user's way in, as the README's start shows it: the server's address and the secretary PIN.</summary>
        public string FirstStart(CompanyServer server, string secretaryPin = "4134")
        {
            Do("tap Settings");
            Do("type config_txt_server_ip " + server.Address);
            Do("tap Save");
            Do("type secretary_pin_input " + secretaryPin);
            return Do("tap Submit");
        }

        /// <summary>Then the change of agent, the pull and the login: the main screen.</summary>
        public string Bootstrap(CompanyServer server, string agent = "1234", string secretaryPin = "4134")
        {
            FirstStart(server, secretaryPin);
            Until("menu: Refresh Data | Change Agent");
            Do("menu Change Agent");
            Do("type change_agent_number " + agent);
            Do("tap Ok");
            Until("Sync Complete");
            Do("tap Ok");
            Until("login_agent_number");
            Do("type login_agent_number " + agent);
            Do("tap Login");
            Until("== MainActivity");
            return Screen;
        }

        /// <summary>Work that the app hands to a background thread may not have started when a command returns.</summary>
        public void Until(string text)
        {
            for (int i = 0; i < 1000 && !Screen.Contains(text); i++)
            {
                System.Threading.Thread.Sleep(10);
                Android.App.Device.RunUntilIdle();
            }
            Assert.Contains(text, Screen);
        }

        public void Dispose()
        {
            Android.App.Device.Shutdown();
            Mono.Data.Sqlite.SqliteConnection.ClearAllPools();
        }
    }

    /// <summary>The server stand-in on 127.0.0.1 with fresh data, as the README's start runs it.</summary>
    public sealed class CompanyServer : IDisposable
    {
        readonly RenreLioServer.Server _server;
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid().ToString("N"));
        public readonly string Address;

        public CompanyServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Address = "127.0.0.1:" + port;
            var data = RenreLioServer.ServerData.Open(Folder, Path.Combine(Phone.TestFolder, "Data"));
            _server = new RenreLioServer.Server("http://" + Address + "/RenreLioServ/", data);
            _server.Start();
        }

        public void Dispose()
        {
            _server.Stop();
        }
    }
}
