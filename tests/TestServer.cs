using System;
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using SybeTecServer;

namespace SybeTec.Tests
{
    /// <summary>
    /// The server stand-in in-process on a free port, with the program's DefaultHost setting pointed at it.
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        public StubServer Server { get; }

        public TestServer()
        {
            Server = new StubServer(FreePort());
            Server.Start();
            SetHost("127.0.0.1:" + Server.Port);
        }

        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>Writes the DefaultHost setting into the config file and reloads it.</summary>
        public static void SetHost(string host)
        {
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile }, ConfigurationUserLevel.None);
            config.AppSettings.Settings["DefaultHost"].Value = host;
            config.Save(ConfigurationSaveMode.Modified);
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }
}
