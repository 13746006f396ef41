using KGnWayudBD;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;
namespace KGnWayudBD.Tests
{
    /// <summary>
    /// Each test hosts its own stand-in server on a free loopback port, and aborts it at the end:
    /// under Mono, a listener whose earlier sessions were torn down can stop accepting new ones,
    /// and closing it can block.
    /// </summary>
    public class KGnWayudTests : IDisposable
    {
        /// <summary>
        /// Fixed for the test instance, so a client's stored address stays valid across Restart.
        /// </summary>
        readonly int port = FreePort();
        readonly List<KGnWayud> clients = new List<KGnWayud>();
        ServiceHost host;
        /// <summary>
        /// Never assigned, so every provider call passes a null OwnerData by reference.
        /// </summary>
        object owner;

        public KGnWayudTests()
        {
            host = AppServer.Program.Start(port);
        }

        static int FreePort()
        {
            // Port 0 lets the OS pick an unused port. The listener is stopped at once so that the
            // host can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free;
        }

        /// <summary>
        /// Disposes the clients of the test, as a COM client releases them, then stops the host.
        /// </summary>
        public void Dispose()
        {
            clients.ForEach(client => client.Dispose());
            host.Abort();
        }

        /// <summary>
        /// The new host keeps no per-session state, so existing clients lose their channel and
        /// their login.
        /// </summary>
        void Restart()
        {
            host.Abort();
            host = AppServer.Program.Start(port);
        }

        KGnWayud LoggedIn()
        {
            KGnWayud client = new KGnWayud();
            clients.Add(client);
            client.Set_Appserver("localhost", port.ToString());
            object dataOut;
            string error;
            // The stub accepts any non-empty user and password and echoes the user back as the
            // only item of dataOut.
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
            return client;
        }

        [Fact]
        public void ProgramLogin_returns_the_servers_code_and_data()
        {
            LoggedIn();
        }

        [Fact]
        public void ProgramLogin_reports_a_refused_login_and_a_transport_error()
        {
            KGnWayud client = new KGnWayud();
            client.Set_Appserver("localhost", port.ToString());
            object dataOut;
            string error;
            // An empty password makes the stub refuse with code 1 and fill in the error text.
            Assert.Equal(1, client.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("Login rechazado: usuario o clave vacios", error);

            // The channel this client opened is now gone, so the login fails in transport: the
            // result is code 0, dataOut 0 and a non-empty error, with no exception thrown.
            Restart();
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void Generic_forwards_the_data_and_sends_DBNull_as_one_empty_item()
        {
            KGnWayud client = LoggedIn();
            object dataOut;
            // The stub returns the input count and prefixes the data with the session's user and
            // company, which stays "" until AsignaEmpresa runs.
            Assert.Equal(2, client.Generic(new object[] { "a", "b" }, out dataOut));
            Assert.Equal(new object[] { "ana", "", "a", "b" }, dataOut);
            // DBNull is sent as { "" }, so the count is 1 and the output is { "ana", "", "" }.
            Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "ana", "", "" }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_returns_the_servers_date()
        {
            // The stub answers with DateTime.Now on the same machine, so a one-minute margin is
            // enough.
            Assert.True(Math.Abs((LoggedIn().BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
        }

        [Fact]
        public void ActualizarSalidas_forwards_and_a_fault_arrives_with_its_text()
        {
            KGnWayud client = LoggedIn();
            client.ActualizarSalidas("P01");
            COMException e = Assert.Throws<COMException>(() => client.ActualizarSalidas(""));
            Assert.Equal("ActualizarSalidas: codigo de programa vacio", e.Message);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_returns_a_path_per_program()
        {
            object dataOut;
            LoggedIn().BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "x=1", "A", "ana", out dataOut);
            // For each program, the stub builds type/user/program?params.
            Assert.Equal(new object[] { "A/ana/P1?x=1", "A/ana/P2?x=1" }, dataOut);
        }

        [Fact]
        public void GenerarRMT_returns_the_servers_count()
        {
            Assert.Equal(3, LoggedIn().GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void AsignaEmpresa_sets_the_sessions_company()
        {
            KGnWayud client = LoggedIn();
            client.AsignaEmpresa(new object[] { "01" });
            object dataOut;
            // With empty input, the output is only { user, company }, which shows that "01" was
            // kept in the session.
            client.Generic(new object[0], out dataOut);
            Assert.Equal(new object[] { "ana", "01" }, dataOut);
        }

        [Fact]
        public void EjecutarSQL_returns_the_servers_answer()
        {
            object dataOut;
            string error;
            Assert.Equal(0, LoggedIn().EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana", "", "select 1" }, dataOut);
        }

        [Fact]
        public void Provider_reads_reach_the_server()
        {
            KGnWayud client = LoggedIn();
            int recsOut;
            object parameters = new object[] { "p1", "p2" };
            // Trace: the stub joins CommandText, Count and the joined Params after the provider
            // name, giving "Clientes,select *,10,p1,p2". RecsOut is the length of Params, which is
            // 2.
            Assert.Equal("AS_GetRecords(Clientes,select *,10,p1,p2)", client.AS_GetRecords("Clientes", 10, out recsOut, 0, "select *", ref parameters, ref owner));
            Assert.Equal(2, recsOut);
            // The by-ref Params does not come back as the array that was sent; it comes back as
            // "".
            Assert.Equal("", parameters);
            // With no extra inputs, the stub's text ends in a bare comma.
            Assert.Equal("AS_GetParams(Clientes,)", client.AS_GetParams("Clientes", ref owner));
            // The stub lists RequestType before Row, and AS_DataRequest lists the item count
            // before the items.
            Assert.Equal("AS_RowRequest(Pedidos,2,r1)", client.AS_RowRequest("Pedidos", "r1", 2, ref owner));
            Assert.Equal("AS_DataRequest(Pedidos,2,d1,d2)", client.AS_DataRequest("Pedidos", new object[] { "d1", "d2" }));
            // Names accumulate per session in first-use order, without duplicates: Clientes from
            // the two calls above, then Pedidos.
            Assert.Equal("Clientes,Pedidos", client.AS_GetProviderNames());
        }

        [Fact]
        public void Provider_reads_convert_null_DBNull_and_scalar_inputs()
        {
            KGnWayud client = LoggedIn();
            int recsOut;
            object parameters = DBNull.Value;
            // The stub's Join would print null for a null item, so the empty field shows that a
            // null CommandText arrives as "". DBNull Params become one empty item, so RecsOut is
            // 1.
            Assert.Equal("AS_GetRecords(Clientes,,10,)", client.AS_GetRecords("Clientes", 10, out recsOut, 0, null, ref parameters, ref owner));
            Assert.Equal(1, recsOut);
            // A scalar is wrapped as a one-item array, so RecsOut is again 1.
            parameters = 7;
            Assert.Equal("AS_GetRecords(Clientes,c,10,7)", client.AS_GetRecords("Clientes", 10, out recsOut, 0, "c", ref parameters, ref owner));
            Assert.Equal(1, recsOut);
            Assert.Equal("AS_DataRequest(Pedidos,1,)", client.AS_DataRequest("Pedidos", DBNull.Value));
        }

        [Fact]
        public void Provider_writes_return_DBNull_for_null_and_fault_on_an_empty_command()
        {
            KGnWayud client = LoggedIn();
            int errorCount;
            // The stub returns null, and the client hands it back as DBNull.Value.
            Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("Clientes", "delta", -1, out errorCount, ref owner));
            Assert.Equal(0, errorCount);
            object parameters = null;
            client.AS_Execute("Clientes", "delete", ref parameters, ref owner);
            // The stub registers the provider first and then faults. The fault text becomes the
            // COMException message.
            COMException e = Assert.Throws<COMException>(() => client.AS_Execute("Clientes", "", ref parameters, ref owner));
            Assert.Equal("AS_Execute: CommandText vacio", e.Message);
        }

        [Fact]
        public void A_dropped_session_logs_in_again_for_the_retried_calls_only()
        {
            KGnWayud client = LoggedIn();
            object dataOut;
            string error;
            int number;
            object parameters = new object[] { "p" };

            Restart();
            // Without a fresh login, the stub would fault with "Sesion sin login". The "ana" in
            // dataOut shows that the client logged in again as ana on the new session.
            Assert.Equal(0, client.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana", "", "select 1" }, dataOut);

            Restart();
            Assert.Equal("AS_GetRecords(Clientes,c,1,p)", client.AS_GetRecords("Clientes", 1, out number, 0, "c", ref parameters, ref owner));

            Restart();
            Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("Clientes", "delta", -1, out number, ref owner));

            Restart();
            // Generic is not retried. Its failure arrives with this inactivity text at the end of
            // the message rather than the stub's fault text.
            COMException e = Assert.Throws<COMException>(() => client.Generic(new object[] { "a" }, out dataOut));
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", e.Message);
        }

        [Fact]
        public void A_call_before_Set_Appserver_arrives_as_a_COMException()
        {
            // With no server set, the client's NullReferenceException reaches the caller as a
            // COMException whose message begins with the exception type.
            COMException e = Assert.Throws<COMException>(() => new KGnWayud().BuscarFechaServidor());
            Assert.StartsWith("System.NullReferenceException", e.Message);
        }

        [Fact]
        public void Dispose_closes_the_channel()
        {
            KGnWayud client = LoggedIn();
            client.Dispose();
            COMException e = Assert.Throws<COMException>(() => client.BuscarFechaServidor());
            // After Dispose, calls fail with a wrapped ObjectDisposedException instead of reaching
            // the server.
            Assert.StartsWith("System.ObjectDisposedException", e.Message);
        }
    }
}
