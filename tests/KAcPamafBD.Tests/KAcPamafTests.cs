/*
 * Runs the KAcPamaf client against the in-process ServidorKAcPamaf host over net.tcp, checking
 * return values, out and ref results and the text the server logs. Each test instance gets a fresh
 * client and a host on a newly found loopback port, and Dispose closes both. Most tests call
 * Ingresar first, because the server faults any call on a session that has not run ProgramLogin.
 * Ultima reads the last entry of the server's static Llamadas log, written by Registrar before the
 * call answers.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KAcPamafBD;
using KAcPamafServer;
using Xunit;

namespace KAcPamafBD.Tests
{
    public class KAcPamafTests : IDisposable
    {
        private readonly int puerto;
        private ServiceHost host;
        private readonly KAcPamaf kactus = new KAcPamaf();

        /// <summary>
        /// Binding a listener to port 0 lets the system pick a free loopback port, which is read
        /// back, released and then given to both the host and the client.
        /// </summary>
        public KAcPamafTests()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = ServidorKAcPamaf.Abrir(puerto);
            kactus.Set_Appserver("localhost", puerto.ToString());
        }

        public void Dispose()
        {
            kactus.Dispose();
            host.Abort();
        }

        private static string Ultima
        {
            get { return ServidorKAcPamaf.Llamadas.Last(); }
        }

        private void Ingresar()
        {
            object datos;
            string error;
            Assert.Equal(0, kactus.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
        }

        /// <summary>
        /// The new host serves the same port but holds no sessions, so the client's next call lands
        /// on a server session with no user, which faults unless ProgramLogin runs again.
        /// </summary>
        private void ReiniciarServidor()
        {
            host.Abort();
            host = ServidorKAcPamaf.Abrir(puerto);
        }

        [Fact]
        public void ProgramLoginEntraORechazaUsuarioVacio()
        {
            object datos;
            string error;
            Assert.Equal(0, kactus.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.Equal("ana", ((object[])datos)[0]);
            Assert.Equal(1, kactus.ProgramLogin(new object[] { "", "clave" }, out datos, out error));
            Assert.Equal("Usuario vacío: ingrese el usuario", error);
        }

        [Fact]
        public void LeeDatosDelProveedor()
        {
            Ingresar();
            object owner = "o", parametros = new object[] { "a", "b" };
            int registros;
            // "dspana" is "dsp" plus the user that Ingresar logged in as.
            Assert.Equal("dspana", kactus.AS_GetProviderNames());
            Assert.Equal("dspEmple.Params", kactus.AS_GetParams("dspEmple", ref owner));
            Assert.Equal("dspEmple: SELECT", kactus.AS_GetRecords("dspEmple", -1, out registros, 0, "SELECT", ref parametros, ref owner));
            // registros is the server's Params.Length: two elements sent, so 2 counted.
            Assert.Equal(2, registros);
            Assert.Equal("", parametros);
            Assert.Equal("fila", kactus.AS_RowRequest("dspEmple", "fila", 1, ref owner));
            // Registrar prints each argument through Texto in order, so the owner "o" comes last.
            Assert.Equal("AS_RowRequest(dspEmple, fila, 1, o)", Ultima);
            Assert.Equal(2, kactus.AS_DataRequest("dspEmple", new object[] { "a", "b" }));
        }

        [Fact]
        public void DBNullYValorSimpleLleganComoArreglo()
        {
            Ingresar();
            object owner = "", parametros = DBNull.Value, datos;
            int registros;
            // DBNull parameters reach the server as a one-element array: Params.Length gives 1,
            // and the element prints as nothing inside the brackets. The null CommandText also
            // prints blank rather than as "null", which is what Texto gives for a real null.
            kactus.AS_GetRecords("dsp", -1, out registros, 0, null, ref parametros, ref owner);
            Assert.Equal(1, registros);
            Assert.Equal("AS_GetRecords(dsp, -1, 0, , [], )", Ultima);
            parametros = 7;
            kactus.AS_GetRecords("dsp", -1, out registros, 0, "x", ref parametros, ref owner);
            Assert.Equal("AS_GetRecords(dsp, -1, 0, x, [7], )", Ultima);
            Assert.Equal(1, kactus.AS_DataRequest("dsp", DBNull.Value));
            Assert.Equal("AS_DataRequest(dsp, [])", Ultima);
            // Generic echoes its input, so the count and datos show what DBNull became on the way.
            Assert.Equal(1, kactus.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, datos);
        }

        [Fact]
        public void EscribeDatosDelProveedor()
        {
            Ingresar();
            object owner = "", parametros = "p";
            int errores;
            // The server echoes the delta, counts 1 error for any non-null delta and writes the
            // provider name into owner.
            Assert.Equal("delta", kactus.AS_ApplyUpdates("dspEmple", "delta", 5, out errores, ref owner));
            Assert.Equal(1, errores);
            Assert.Equal("dspEmple", owner);
            // A null delta gives 0 errors, and the null the server returns reaches the caller as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, kactus.AS_ApplyUpdates("dspEmple", null, 5, out errores, ref owner));
            owner = "";
            kactus.AS_Execute("dspNomina", "UPDATE", ref parametros, ref owner);
            Assert.Equal("UPDATE", parametros);
            Assert.Equal("dspNomina", owner);
        }

        [Fact]
        public void Generic()
        {
            Ingresar();
            object datos;
            Assert.Equal(2, kactus.Generic(new object[] { "a", 3 }, out datos));
            Assert.Equal(new object[] { "a", 3 }, datos);
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            Ingresar();
            Assert.InRange(kactus.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            Ingresar();
            object datos;
            // The server builds each path from a fixed folder, the program name, ".exe " and the
            // parameter string.
            kactus.BuscarPathProgramaArreglo(new object[] { "KNmNomin" }, "/p", "A", "ana", out datos);
            Assert.Equal(new object[] { @"C:\Kactus\KNmNomin.exe /p" }, datos);
        }

        [Fact]
        public void ActualizarSalidas()
        {
            Ingresar();
            kactus.ActualizarSalidas("KNmNomin");
            Assert.Equal("ActualizarSalidas(KNmNomin)", Ultima);
        }

        [Fact]
        public void GenerarRMT()
        {
            Ingresar();
            // The array itself becomes Registrar's params array, so its elements print as separate
            // arguments without brackets.
            Assert.Equal(3, kactus.GenerarRMT(new object[] { "a", "b", "c" }));
            Assert.Equal("GenerarRMT(a, b, c)", Ultima);
        }

        [Fact]
        public void AsignaEmpresa()
        {
            Ingresar();
            object datos;
            string error;
            // AsignaEmpresa stores the company in this server session, and GenerarReporte reads it
            // back into the report text.
            kactus.AsignaEmpresa(new object[] { "420" });
            kactus.GenerarReporte(new object[] { "KNmLiqui" }, out datos, out error);
            Assert.Equal(new object[] { "Reporte KNmLiqui de la empresa 420" }, datos);
        }

        [Fact]
        public void EjecutarSQLDevuelveFilasYError()
        {
            Ingresar();
            object datos;
            string error;
            Assert.Equal(0, kactus.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Assert.Equal(new object[] { "", "SELECT 1" }, datos);
            Assert.Equal(1, kactus.EjecutarSQL(new object[] { "" }, out datos, out error));
            Assert.Equal("Sentencia SQL vacía", error);
        }

        [Fact]
        public void GenerarReporte()
        {
            Ingresar();
            object datos;
            string error;
            Assert.Equal(0, kactus.GenerarReporte(new object[] { "KNmLiqui" }, out datos, out error));
            // No company was assigned in this session, so the text ends right after "empresa ".
            Assert.Equal(new object[] { "Reporte KNmLiqui de la empresa " }, datos);
            Assert.Equal("GenerarReporte(KNmLiqui)", Ultima);
        }

        [Fact]
        public void SesionPerdidaSeRecuperaOAvisaInactividad()
        {
            Ingresar();
            ReiniciarServidor();
            object parametros = "p", owner = "", datos;
            int registros;
            string error;
            // The call still succeeds after the restart: the second-to-last log entry shows that
            // the client ran ProgramLogin again with the same arguments before it repeated the
            // call.
            Assert.Equal("dsp: SELECT 1", kactus.AS_GetRecords("dsp", 5, out registros, 0, "SELECT 1", ref parametros, ref owner));
            Assert.Equal("ProgramLogin(ana, clave)", ServidorKAcPamaf.Llamadas[ServidorKAcPamaf.Llamadas.Count - 2]);
            ReiniciarServidor();
            // A second loss in the same client is not recovered; the test expects a COMException
            // that carries the inactivity message.
            COMException ex = Assert.Throws<COMException>(() => kactus.Generic(new object[] { "a" }, out datos));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
            kactus.Set_Appserver("localhost", puerto.ToString());
            Ingresar();
            ReiniciarServidor();
            // Logging in on a restarted server still returns 0, but with a non-empty error text.
            Assert.Equal(0, kactus.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void FallaDelServidorLlegaComoCOMException()
        {
            // Without a login, Registrar logs the call and then throws a FaultException; the
            // client raises it as a COMException with the same message.
            COMException ex = Assert.Throws<COMException>(() => kactus.BuscarFechaServidor());
            Assert.Equal("La sesión no ha iniciado sesión: llame primero a ProgramLogin", ex.Message);
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            Ingresar();
            kactus.Dispose();
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => kactus.BuscarFechaServidor()).Message);
        }
    }
}
