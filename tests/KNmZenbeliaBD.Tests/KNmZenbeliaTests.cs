/*
 * Tests KNmZenbelia end to end over net.tcp against an AppServerService hosted in the same
 * process. xUnit builds a new instance for each test, so each test gets its own free loopback
 * port, host and app; Dispose releases the app and then aborts the host. Helpers log in as "ana",
 * restart the host to drop every session, capture what the service prints to see which calls
 * reached it, and shorten the channel's timeout through reflection. Most expected values are the
 * service's echo: the operation name followed by the arguments as it received them.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading;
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
        /// <summary>
        /// Kept so that RestartServer reopens the host at the address the app already targets.
        /// </summary>
        private readonly string port;
        /// <summary>
        /// Not readonly because RestartServer replaces the host.
        /// </summary>
        private ServiceHost host;
        private readonly KNmZenbelia app = new KNmZenbelia();

        public KNmZenbeliaTests()
        {
            // Port 0 makes the OS assign a free port; the listener is stopped at once so that
            // AppServerService can bind the same number.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            host = AppServerService.Open("127.0.0.1", port);
            // The app is pointed at the host only after the host is open.
            app.Set_Appserver("127.0.0.1", port);
        }

        public void Dispose()
        {
            app.Dispose();
            // Abort tears the host down at once, without waiting for open sessions to close.
            host.Abort();
        }

        private KNmZenbelia LoggedIn()
        {
            object dataOut;
            string error;
            // The login is asserted here, so a failed login fails the test at this point rather
            // than in the later call; the same app is returned so that calls can be chained.
            Assert.Equal(0, Login("ana", out dataOut, out error));
            return app;
        }

        /// <summary>Drops every session, as a restarted app server does.</summary>
        private void RestartServer()
        {
            // The new host has no sessions, and the service is PerSession, so any new session
            // starts with user null and is refused until ProgramLogin runs on it.
            host.Abort();
            host = AppServerService.Open("127.0.0.1", port);
        }

        /// <summary>What the in-process stand-in prints while the action runs.</summary>
        private static string Printed(Action action, StringWriter output = null)
        {
            // AppServerService prints each call with Console.WriteLine in this same process, so
            // swapping Console.Out captures those lines; finally restores the console even when
            // the action throws.
            TextWriter console = Console.Out;
            output = output ?? new StringWriter();
            Console.SetOut(output);
            try { action(); }
            finally { Console.SetOut(console); }
            return output.ToString();
        }

        /// <summary>Makes the stand-in answer each call a second and a half after it has printed it.</summary>
        private sealed class SlowServer : StringWriter
        {
            /// <summary>
            /// The service prints before it checks the login or builds the echo, so sleeping here
            /// delays each answer by 1.5 s after the server has already received the call.
            /// </summary>
            public override void WriteLine(string value)
            {
                base.WriteLine(value);
                Thread.Sleep(1500);
            }
        }

        /// <summary>Makes the current channel wait half a second for an answer.</summary>
        private void ShortTimeout()
        {
            ((IContextChannel)typeof(KNmZenbelia).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(app)).OperationTimeout = TimeSpan.FromMilliseconds(500);
        }

        private int Login(object user, out object dataOut, out string error)
        {
            // The user is wrapped in a one-element array; the service reads only pDataIN[0].
            return app.ProgramLogin(new object[] { user }, out dataOut, out error);
        }

        [Fact]
        public void ConnectsAndLogsIn()
        {
            object dataOut;
            string error;
            // The service answers 0, returns {user} as the out data and sets the error to "".
            Assert.Equal(0, Login("ana", out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void RefusedLoginAnswersOneWithTheServersText()
        {
            object dataOut;
            string error;
            // An empty user makes the service answer 1 with "Login refused: no user given"; the
            // test expects that text to come back as the error.
            Assert.Equal(1, Login("", out dataOut, out error));
            Assert.Contains("Login refused", error);
        }

        [Fact]
        public void GetRecordsSendsASingleValueAsAnArrayAndANullCommandTextAsEmpty()
        {
            int recsOut;
            object param = 5, owner = "o";
            // The echo order is name, ProviderName, Count, Options, CommandText, Params,
            // OwnerData; the single value 5 is expected to arrive as {5} and the null CommandText
            // as "".
            object result = LoggedIn().AS_GetRecords("P", 10, out recsOut, 2, null, ref param, ref owner);
            Assert.Equal(new object[] { "AS_GetRecords", "P", 10, 2, "", new object[] { 5 }, "o" }, (object[])result);
            // The service sets RecsOut to the length of Params, which is 1 for {5}.
            Assert.Equal(1, recsOut);
            // After the call, param is expected as "" and owner is expected unchanged.
            Assert.Equal("", param);
            Assert.Equal("o", owner);
        }

        [Fact]
        public void DBNullArgumentsAreSentAsOneEmptyString()
        {
            int recsOut;
            object param = DBNull.Value, owner = "o", dataOut;
            object[] empty = { "" };
            // Index 5 of the AS_GetRecords echo is Params, so DBNull there is expected to arrive
            // as {""}.
            Assert.Equal(empty, ((object[])LoggedIn().AS_GetRecords("P", 1, out recsOut, 0, "c", ref param, ref owner))[5]);
            Assert.Equal(new object[] { "AS_DataRequest", "P", empty }, (object[])app.AS_DataRequest("P", DBNull.Value));
            // The service's Generic always answers 1, whatever it is sent.
            Assert.Equal(1, app.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "Generic", empty }, (object[])dataOut);
        }

        [Fact]
        public void ApplyUpdatesReturnsANullResultAsDBNull()
        {
            int errors;
            object owner = "o";
            // The service's AS_ApplyUpdates returns null and an ErrorCount of 0; the null is
            // expected back as DBNull.Value.
            Assert.Equal(DBNull.Value, LoggedIn().AS_ApplyUpdates("P", new object[] { 1 }, 0, out errors, ref owner));
            Assert.Equal(0, errors);
        }

        [Fact]
        public void DataRequestSendsNestedArrays()
        {
            // An object[] nested in an object argument only serializes with the known types that
            // KnownTypesSerializerBehavior hands to the serializer, which the host applies to its
            // endpoints.
            object[] data = { 1, new object[] { "a", 2 } };
            Assert.Equal(new object[] { "AS_DataRequest", "P", data }, (object[])LoggedIn().AS_DataRequest("P", data));
        }

        [Fact]
        public void ProviderNamesAreThoseTheSessionSent()
        {
            object owner = "o";
            // The service records each provider name once per session, in first-use order, so A,
            // B, A gives "A,B".
            LoggedIn().AS_GetParams("A", ref owner);
            app.AS_DataRequest("B", new object[] { 1 });
            app.AS_GetParams("A", ref owner);
            Assert.Equal("A,B", app.AS_GetProviderNames());
        }

        [Fact]
        public void GetParamsEchoes()
        {
            object owner = "o";
            Assert.Equal(new object[] { "AS_GetParams", "P", "o" }, (object[])LoggedIn().AS_GetParams("P", ref owner));
        }

        [Fact]
        public void RowRequestEchoes()
        {
            object owner = "o";
            Assert.Equal(new object[] { "AS_RowRequest", "P", "row", 3, "o" }, (object[])LoggedIn().AS_RowRequest("P", "row", 3, ref owner));
        }

        [Fact]
        public void ExecuteReturnsTheServersParams()
        {
            object param = "x", owner = "o";
            LoggedIn().AS_Execute("P", "c", ref param, ref owner);
            // The service's AS_Execute puts its echo into Params, so param is expected to come
            // back as that echo.
            Assert.Equal(new object[] { "AS_Execute", "P", "c", "x", "o" }, (object[])param);
        }

        [Fact]
        public void GenericReturnsTheDatalogic()
        {
            object dataOut;
            Assert.Equal(1, LoggedIn().Generic(new object[] { "q", 1 }, out dataOut));
            Assert.Equal(new object[] { "Generic", new object[] { "q", 1 } }, (object[])dataOut);
        }

        [Fact]
        public void ServerDateIsTheServersClock()
        {
            // The service reads DateTime.Now in this same process, so a minute either side is
            // enough.
            Assert.InRange(LoggedIn().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasReachesTheServer()
        {
            LoggedIn();
            // The service prints its args array through Show, so the single argument "PRG1"
            // appears as {PRG1}.
            Assert.Contains("ActualizarSalidas user=ana {PRG1}", Printed(() => app.ActualizarSalidas("PRG1")));
        }

        [Fact]
        public void BuscarPathProgramaArregloReturnsTheServersData()
        {
            object dataOut;
            LoggedIn().BuscarPathProgramaArreglo(new object[] { "PRG1" }, "p", "t", "u", out dataOut);
            Assert.Equal(new object[] { "BuscarPathProgramaArreglo", new object[] { "PRG1" }, "p", "t", "u" }, (object[])dataOut);
        }

        [Fact]
        public void GenerarRMTReturnsTheServersAnswer()
        {
            // The service's GenerarRMT answers the length of pDataIN, here 2.
            Assert.Equal(2, LoggedIn().GenerarRMT(new object[] { "a", "b" }));
        }

        [Fact]
        public void AsignaEmpresaReachesTheServer()
        {
            LoggedIn();
            // The args array holds pDataIN itself, so Show nests it: {"E1"} prints as {{E1}}.
            Assert.Contains("AsignaEmpresa user=ana {{E1}}", Printed(() => app.AsignaEmpresa(new object[] { "E1" })));
        }

        [Fact]
        public void EjecutarSQLReturnsTheServersAnswer()
        {
            object dataOut;
            string error;
            // The service's EjecutarSQL answers the length of pDataIN, here 1.
            Assert.Equal(1, LoggedIn().EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "EjecutarSQL", new object[] { "select 1" } }, (object[])dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void InsertarRegistrosReturnsTheServersAnswer()
        {
            object dataOut;
            string error;
            // The answer 2 is the length of { 1, "T" }.
            Assert.Equal(2, LoggedIn().InsertarRegistros(new object[] { 1, "T" }, out dataOut, out error));
            Assert.Equal(new object[] { "InsertarRegistros", new object[] { 1, "T" } }, (object[])dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void ExecRemoteFunctionReturnsTheServersAnswer()
        {
            object dataOut;
            string error;
            // The service's ExecRemoteFunction always answers 1.
            Assert.Equal(1, LoggedIn().ExecRemoteFunction("F", new object[] { 7 }, out dataOut, out error));
            Assert.Equal(new object[] { "ExecRemoteFunction", "F", new object[] { 7 } }, (object[])dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void AServerFaultReachesTheCallerAsACOMException()
        {
            // No login has been made, so the service's Call throws a FaultException that begins
            // with "Login required"; the test expects it as a COMException.
            COMException fault = Assert.Throws<COMException>(() => app.GenerarRMT(new object[0]));
            Assert.StartsWith("Login required", fault.Message);
        }

        [Fact]
        public void AfterTheServerDropsTheSessionTheCallReconnectsAndLogsInAgain()
        {
            int recsOut;
            object param = 5, owner = "o";
            LoggedIn();
            RestartServer();
            // A fresh session would refuse this call until a login runs on it, so the full echo
            // shows that the app logged in again with the saved user before the call.
            object result = app.AS_GetRecords("P", 1, out recsOut, 0, "c", ref param, ref owner);
            Assert.Equal(new object[] { "AS_GetRecords", "P", 1, 0, "c", new object[] { 5 }, "o" }, (object[])result);
        }

        [Fact]
        public void AReconnectWhoseSavedLoginIsRefusedRaisesTheRefusal()
        {
            object dataOut;
            string error;
            LoggedIn();
            // This second login, with an empty user, is refused; after the restart the app's new
            // login with "" is expected to surface as a COMException carrying the refusal text.
            Assert.Equal(1, Login("", out dataOut, out error));
            RestartServer();
            COMException refusal = Assert.Throws<COMException>(() => app.EjecutarSQL(new object[] { "x" }, out dataOut, out error));
            Assert.Contains("Login refused", refusal.Message);
        }

        [Fact]
        public void AnUpdateOrSQLThatTimesOutAfterTheServerGotItIsNotSentAgain()
        {
            int errors;
            object owner = "o", dataOut;
            string error;
            Exception update = null, sql = null;
            LoggedIn();
            string printed = Printed(() =>
            {
                // ShortTimeout reads the app's com field each time it runs, so calling it again
                // before the second call also covers a channel the app may have opened after the
                // first timeout.
                ShortTimeout();
                update = Record.Exception(() => app.AS_ApplyUpdates("P", new object[] { 1 }, 0, out errors, ref owner));
                ShortTimeout();
                sql = Record.Exception(() => app.EjecutarSQL(new object[] { "x" }, out dataOut, out error));
            }, new SlowServer());
            // A single printed line per operation shows that the server received each call exactly
            // once; a ProgramLogin line would not match these patterns.
            Assert.Single(Regex.Matches(printed, "AS_ApplyUpdates user="));
            Assert.Single(Regex.Matches(printed, "EjecutarSQL user="));
            // Both timeouts are expected to reach the caller as COMException.
            Assert.IsType<COMException>(update);
            Assert.IsType<COMException>(sql);
        }

        [Fact]
        public void ALoginThatFailsOnTheWireAnswersOne()
        {
            object dataOut;
            string error;
            LoggedIn();
            // The restart drops the session, so this login on the old channel is expected to fail
            // on the wire and answer 1 with a non-empty error instead of throwing.
            RestartServer();
            Assert.Equal(1, Login("ana", out dataOut, out error));
            Assert.NotEqual("", error);
        }

        [Fact]
        public void DisposeReleasesTheChannel()
        {
            // The fixture's Dispose then disposes the app a second time, so that second call must
            // not throw for this test to pass.
            LoggedIn().Dispose();
            // After Dispose, a call is expected to throw a COMException whose message contains
            // "Disposed".
            COMException closed = Assert.Throws<COMException>(() => app.BuscarFechaServidor());
            Assert.Contains("Disposed", closed.Message);
        }
    }
}
