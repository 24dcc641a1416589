/*
 * Test classes marked with the "Baza" collection share one database server through this fixture,
 * which xUnit creates once for that collection. The constructor picks a free loopback port and
 * starts the SqlServer.dll build that matches the test build. It gives that server a new temporary
 * database file and the schema script from sql/. It then polls the port until it accepts
 * connections, and only then sets sConStr and changes PATH. Dispose stops the server and deletes
 * the database file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace i_KurierUPS.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in of stubs/ on a free port with a fresh database from sql/,
    /// and puts the viewer and printer stand-ins first on PATH.
    /// </summary>
    public class Baza : IDisposable
    {
        /// <summary>
        /// Found once per process; the server build, the schema script and stubs/bin are all
        /// located relative to this folder.
        /// </summary>
        private static readonly string Katalog = KatalogProjektu();
        public readonly string sConStr;
        private Process Serwer;
        /// <summary>
        /// A new GUID name means each run starts from an empty file that the schema script fills.
        /// </summary>
        private string sPlikBazy = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");

        public Baza()
        {
            // Binding to port 0 lets the operating system pick a free port; the listener is
            // stopped at once so the server can take that port.
            TcpListener Wolny = new TcpListener(IPAddress.Loopback, 0);
            Wolny.Start();
            int iPort = ((IPEndPoint)Wolny.LocalEndpoint).Port;
            Wolny.Stop();

            // BaseDirectory is the target-framework folder, for example bin/Debug/net10.0, so its
            // parent's name is the configuration, here Debug.
            string sKonfiguracja = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name;
            string sSerwer = Path.Combine(Katalog, "stubs", "SqlServer", "bin", sKonfiguracja, "net10.0", "SqlServer.dll");
            Serwer = Process.Start(new ProcessStartInfo("dotnet", string.Format("\"{0}\" --port {1} --db \"{2}\" --schema \"{3}\"", sSerwer, iPort, sPlikBazy, Path.Combine(Katalog, "sql", "UPS.sql"))) { UseShellExecute = false });
            // Up to 101 connection attempts 200 ms apart, about 20 s in all; it stops early if the
            // server process has exited, and then the last SocketException is rethrown.
            for (int i = 0; ; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", iPort))
                        break;
                }
                catch (SocketException)
                {
                    if (i == 100 || Serwer.HasExited)
                        throw;
                    Thread.Sleep(200);
                }
            }
            sConStr = string.Format("Data Source=127.0.0.1,{0};Initial Catalog=UPS;User ID=sa;Password=x;", iPort);
            // PATH is set after the server has started, so only processes the tests start later
            // find stubs/bin first.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Katalog, "stubs", "bin") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        private static string KatalogProjektu()
        {
            DirectoryInfo Katalog = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up one folder at a time until one holds sql/UPS.sql.
            while (!File.Exists(Path.Combine(Katalog.FullName, "sql", "UPS.sql")))
                Katalog = Katalog.Parent;
            return Katalog.FullName;
        }

        public void Dispose()
        {
            // WaitForExit lets the server release the database file before it is deleted.
            Serwer.Kill();
            Serwer.WaitForExit();
            File.Delete(sPlikBazy);
        }
    }

    [CollectionDefinition("Baza")]
    public class KolekcjaBazy : ICollectionFixture<Baza>
    {
    }
}
