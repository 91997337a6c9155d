using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using AppServer;
using KNmZenbeliaBD;
using Xunit;

namespace KNmZenbeliaBD.Tests
{
    /// <summary>
    /// Drives KNmZenbelia as the COM client does (Set_Appserver, ProgramLogin, the calls, Dispose)
    /// against the stand-in app server hosted in this process on a free loopback port.
    /// </summary>
    public class KNmZenbeliaTests : IDisposable
    {
        private readonly string port;
        private ServiceHost host;
        private readonly KNmZenbelia app = new KNmZenbelia();

        public KNmZenbeliaTests()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            host = AppServerService.Open("127.0.0.1", port);
            app.Set_Appserver("127.0.0.1", port);
        }

        public void Dispose()
        {
            app.Dispose();
            host.Abort();
        }

        private int Login(object user, out object dataOut, out string error)
        {
            return app.ProgramLogin(new object[] { user }, out dataOut, out error);
        }

        [Fact]
        public void ConnectsAndLogsIn()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("ana", out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void RefusedLoginAnswersOneWithTheServersText()
        {
            object dataOut;
            string error;
            Assert.Equal(1, Login("", out dataOut, out error));
            Assert.Contains("Login refused", error);
        }
    }
}
