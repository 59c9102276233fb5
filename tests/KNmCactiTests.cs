using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmCactiBD.Tests
{
    /// <summary>
    /// Each test hosts the stand-in application server on a free loopback port of its own, and
    /// reads what it prints.
    /// </summary>
    public class KNmCactiTests : IDisposable
    {
        /// <summary>
        /// Holds everything the host writes with Console.WriteLine. It is static because the
        /// console is redirected once for the process, so each test reads only the part after an
        /// offset it took itself.
        /// </summary>
        static readonly StringWriter Printed = new StringWriter();
        readonly int port;
        ServiceHost host;

        static KNmCactiTests() {
            // Synchronized because service operations print from the host's threads while the test
            // thread reads.
            Console.SetOut(TextWriter.Synchronized(Printed));
        }

        public KNmCactiTests() {
            // Port 0 makes the system pick a free loopback port; the listener is stopped only so
            // the host can bind that number.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Opened per test instance and closed in Dispose, so no two tests share a server or
            // its sessions.
            host = AppServer.AppServer.Open(port);
        }

        void Restart() {
            // Closing the host drops each client's session, and the reopened host starts new
            // PerSession instances with no user, company or provider names.
            host.Close();
            host = AppServer.AppServer.Open(port);
        }

        public void Dispose() {
            host.Close();
        }

        /// <summary>
        /// Logs in so the server session holds the user, which then prefixes every printed line.
        /// The login's result is ignored, so Connect("") gives a client whose login was refused
        /// with code 1.
        /// </summary>
        KNmCacti Connect(string user = "ana") {
            KNmCacti cacti = new KNmCacti();
            cacti.Set_Appserver("localhost", port.ToString());
            object dataOut;
            string error;
            cacti.ProgramLogin(new object[] { user }, out dataOut, out error);
            return cacti;
        }

        string PrintedSince(int start) {
            // Counting from an offset taken before the calls keeps lines from the login and from
            // earlier tests out of the check.
            return Printed.ToString().Substring(start);
        }

        [Fact]
        public void SetAppserverConnectsAndTheServerDateArrives() {
            using (KNmCacti cacti = new KNmCacti()) {
                cacti.Set_Appserver("localhost", port.ToString());
                // Host and client run on one machine, so a minute either way leaves room for the
                // call without fixing a time.
                Assert.InRange(cacti.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ProgramLoginHandsBackTheCodeTheOutputAndTheError() {
            using (KNmCacti cacti = Connect()) {
                object dataOut;
                string error;
                Assert.Equal(0, cacti.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
                Assert.Equal(new object[] { "ana" }, dataOut);
                // An empty user makes the server answer 1 with its message in pStError, and the
                // test expects that text in error.
                Assert.Equal(1, cacti.ProgramLogin(new object[] { "" }, out dataOut, out error));
                Assert.Contains("no user", error);
            }
        }

        [Fact]
        public void GenericSendsTheArrayAndDBNullAsAnEmptyString() {
            using (KNmCacti cacti = Connect()) {
                object dataOut;
                Assert.Equal(2, cacti.Generic(new object[] { "a", 7 }, out dataOut));
                Assert.Equal(new object[] { "a", 7 }, dataOut);
                // The server answers with the length of what arrived, so 1 and {""} show that
                // DBNull was sent as a one-element array holding an empty string.
                Assert.Equal(1, cacti.Generic(DBNull.Value, out dataOut));
                Assert.Equal(new object[] { "" }, dataOut);
            }
        }

        [Fact]
        public void ActualizarSalidasAsignaEmpresaAndAS_ExecuteReachTheServer() {
            using (KNmCacti cacti = Connect()) {
                int start = Printed.ToString().Length;
                cacti.ActualizarSalidas("PRG01");
                cacti.AsignaEmpresa(new object[] { "EMP9" });
                object parameters = "p", ownerData = null;
                cacti.AS_Execute("dspNomina", "DELETE FROM t", ref parameters, ref ownerData);
                string printed = PrintedSince(start);
                Assert.Contains("ActualizarSalidas(PRG01)", printed);
                // The prefix joins the logged-in user and the array set by AsignaEmpresa, printed
                // in braces. The null owner data prints as nothing, which leaves the trailing ",
                // ".
                Assert.Contains("[ana@{EMP9}] AS_Execute(dspNomina, DELETE FROM t, p, )", printed);
            }
        }

        [Fact]
        public void BuscarPathProgramaArregloAndGenerarRMTAnswer() {
            using (KNmCacti cacti = Connect()) {
                object dataOut;
                cacti.BuscarPathProgramaArreglo(new object[] { "PRG01", "PRG02" }, "x", "A", "ana", out dataOut);
                Assert.Equal(new object[] { "PRG01", "PRG02" }, dataOut);
                Assert.Equal(3, cacti.GenerarRMT(new object[] { 1, 2, 3 }));
            }
        }

        [Fact]
        public void EjecutarSQLAnswersANonArrayFailsAsComExceptionAndATimeoutIsNotSentAgain() {
            using (KNmCacti cacti = Connect()) {
                object dataOut;
                string error;
                Assert.Equal(1, cacti.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                Assert.Equal(new object[] { "SELECT 1" }, dataOut);
                Assert.Equal("", error);
                // A plain string where an array is expected is refused with a COMException.
                Assert.Throws<COMException>(() => cacti.EjecutarSQL("SELECT 1", out dataOut, out error));
                Restart();
                int start = Printed.ToString().Length;
                // After the drop, the first call fails and the server prints no EjecutarSQL line,
                // so the call never reached it. The next call gets an answer, so the client has a
                // working channel once more.
                Assert.Throws<COMException>(() => cacti.EjecutarSQL(new object[] { "UPDATE t" }, out dataOut, out error));
                Assert.DoesNotContain("EjecutarSQL", PrintedSince(start));
                Assert.Equal(1, cacti.EjecutarSQL(new object[] { "UPDATE t" }, out dataOut, out error));
            }
        }

        [Fact]
        public void AS_GetRecordsConvertsCommandTextAndParams() {
            using (KNmCacti cacti = Connect()) {
                int recsOut;
                object ownerData = null, parameters = DBNull.Value;
                // The server throws on null command text and answers with Params, setting RecsOut
                // to its length. Success here therefore shows the client sent a non-null command
                // text and sent DBNull as {""}.
                Assert.Equal(new object[] { "" }, cacti.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, null, ref parameters, ref ownerData));
                Assert.Equal("", parameters);
                parameters = 5;
                // A single value such as 5 goes out wrapped as a one-element array.
                Assert.Equal(new object[] { 5 }, cacti.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, "", ref parameters, ref ownerData));
                parameters = new object[] { "a", "b" };
                Assert.Equal(new object[] { "a", "b" }, cacti.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, "", ref parameters, ref ownerData));
                Assert.Equal(2, recsOut);
                // The ref Params comes back as an empty string even though the server returned the
                // array unchanged.
                Assert.Equal("", parameters);
            }
        }

        [Fact]
        public void AS_ApplyUpdatesHandsANullAnswerBackAsDBNullAndATimeoutIsNotSentAgain() {
            using (KNmCacti cacti = Connect()) {
                int errorCount;
                object ownerData = null;
                // The server returns null and sets ErrorCount to 0; the client turns the null into
                // DBNull.Value.
                Assert.Equal(DBNull.Value, cacti.AS_ApplyUpdates("dspEmpleados", new object[] { 1 }, 0, out errorCount, ref ownerData));
                Assert.Equal(0, errorCount);
                Restart();
                int start = Printed.ToString().Length;
                Assert.Throws<COMException>(() => cacti.AS_ApplyUpdates("dspEmpleados", new object[] { 1 }, 0, out errorCount, ref ownerData));
                Assert.DoesNotContain("AS_ApplyUpdates", PrintedSince(start));
                Assert.Equal(DBNull.Value, cacti.AS_ApplyUpdates("dspEmpleados", new object[] { 1 }, 0, out errorCount, ref ownerData));
            }
        }

        [Fact]
        public void AS_GetParamsAndAS_GetProviderNamesAnswer() {
            using (KNmCacti cacti = Connect()) {
                object ownerData = "owner";
                Assert.Equal("owner", cacti.AS_GetParams("dspCargos", ref ownerData));
                // AS_GetProviderNames lists the names this session has passed to provider calls,
                // joined by semicolons. The login is not a provider call, so only dspCargos is
                // there.
                Assert.Equal("dspCargos", cacti.AS_GetProviderNames());
            }
        }

        [Fact]
        public void AS_DataRequestConvertsDBNullAndFailsOnANonArray_AS_RowRequestAnswers() {
            using (KNmCacti cacti = Connect()) {
                Assert.Equal(new object[] { 1, "x" }, cacti.AS_DataRequest("dspCargos", new object[] { 1, "x" }));
                Assert.Equal(new object[] { "" }, cacti.AS_DataRequest("dspCargos", DBNull.Value));
                // Unlike the server's errors, a non-array here fails as InvalidCastException.
                Assert.Throws<InvalidCastException>(() => cacti.AS_DataRequest("dspCargos", "x"));
                object ownerData = null;
                Assert.Equal("row", cacti.AS_RowRequest("dspCargos", "row", 1, ref ownerData));
            }
        }

        [Fact]
        public void ErrorsReachTheClientAsComException() {
            using (KNmCacti cacti = Connect()) {
                object ownerData = null;
                COMException fault = Assert.Throws<COMException>(() => cacti.AS_GetParams("", ref ownerData));
                // The server's FaultException message arrives unchanged as the COMException
                // message, since the host includes exception details in faults.
                Assert.Equal("AS_GetParams: no provider name was given", fault.Message);
            }
            // A client never given Set_Appserver fails with a COMException too.
            Assert.Throws<COMException>(() => new KNmCacti().BuscarFechaServidor());
        }

        [Fact]
        public void AfterADropAS_GetRecordsReconnectsAndReplaysTheLogin() {
            using (KNmCacti cacti = Connect("ana"))
            using (KNmCacti refused = Connect("")) {
                // The drop leaves both clients on closed sessions.
                Restart();
                int start = Printed.ToString().Length, recsOut;
                object ownerData = null, parameters = new object[] { "a" };
                Assert.Equal(new object[] { "a" }, cacti.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, "", ref parameters, ref ownerData));
                // The new session prints the replayed login before any company is set, so the
                // company part after @ is empty.
                Assert.Contains("[ana@] ProgramLogin(ana)", PrintedSince(start));
                // Reset because the previous call hands parameters back as an empty string.
                parameters = new object[] { "a" };
                COMException replay = Assert.Throws<COMException>(() => refused.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, "", ref parameters, ref ownerData));
                // The replayed login of the refused user fails, and its pStError text becomes the
                // COMException message.
                Assert.Equal("ProgramLogin: no user was given", replay.Message);
            }
        }

        [Fact]
        public void ADroppedLoginAnswersZeroWithTheMessage() {
            using (KNmCacti cacti = Connect()) {
                Restart();
                object dataOut;
                string error;
                Assert.Equal(0, cacti.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
                // Here a failed login does not throw: it answers 0, with 0 as the output and a
                // non-empty error text.
                Assert.Equal(0, dataOut);
                Assert.NotEmpty(error);
            }
        }

        [Fact]
        public void DisposeClosesTheChannel() {
            KNmCacti cacti = Connect();
            cacti.Dispose();
            // After Dispose the next call fails with a COMException.
            Assert.Throws<COMException>(() => cacti.BuscarFechaServidor());
        }
    }
}
