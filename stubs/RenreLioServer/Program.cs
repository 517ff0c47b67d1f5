// Part of the stand-in of the company's server: the start (mono RenreLioServer.exe <port> [dataFolder]).
using System;
using System.IO;
using System.Threading;

namespace RenreLioServer
{
    public static class Program
    {
        public const string SERVICE_NAME = "RenreLioServ";

        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || args.Length > 2 || !int.TryParse(args[0], out port) || port < 1 || port > 65535)
            {
                Console.Error.WriteLine("usage: mono RenreLioServer.exe <port> [dataFolder]");
                Console.Error.WriteLine("  serves http://127.0.0.1:<port>/" + SERVICE_NAME + "/ (PDA.aspx, Installer.aspx, Admin.aspx)");
                Console.Error.WriteLine("  dataFolder holds the server database, calculator.db and the app update; default: ServerData beside the exe");
                return 2;
            }

            var exeFolder = AppDomain.CurrentDomain.BaseDirectory;
            var dataFolder = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(exeFolder, "ServerData"));
            var sourceFolder = Path.Combine(exeFolder, "Data");

            ServerData data;
            try
            {
                data = ServerData.Open(dataFolder, sourceFolder);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("RenreLioServer: cannot prepare the data folder " + dataFolder + ": " + ex.Message);
                return 1;
            }

            var prefix = string.Format("http://127.0.0.1:{0}/{1}/", port, SERVICE_NAME);
            var server = new Server(prefix, data);
            try
            {
                server.Start();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("RenreLioServer: cannot listen on " + prefix + ": " + ex.Message);
                return 1;
            }

            // Ctrl+C or a kill ends the process: every write is one SQLite transaction.
            Console.WriteLine("RenreLioServer listening on {0} (data: {1})", prefix, dataFolder);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
