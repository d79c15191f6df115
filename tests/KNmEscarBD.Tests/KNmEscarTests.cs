/*
 * Tests a KNmEscar client against a Servicio host opened in the test process on a free loopback
 * port. xUnit builds a new instance for each test, so each test gets its own port, host and
 * client, and Dispose closes them. Most tests log in through Ingresar first, because the server
 * faults any call but ProgramLogin on a session without a successful login. Reiniciar reopens the
 * host on the same port so the server loses the session, letting the tests check how the client
 * reconnects, logs in again and repeats the call.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmEscarWCF;
using Xunit;

namespace KNmEscarBD.Tests
{
    public class KNmEscarTests : IDisposable
    {
        private readonly int puerto;
        private ServiceHost host;
        private readonly KNmEscar servidor = new KNmEscar();

        public KNmEscarTests()
        {
            // Port 0 lets the system pick a free port; the listener is stopped at once so
            // Servicio.Abrir can bind that same port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = Servicio.Abrir(puerto);
            servidor.Set_Appserver("localhost", puerto.ToString());
        }

        public void Dispose()
        {
            servidor.Dispose();
            host.Abort();
        }

        /// <summary>
        /// Always logs in as ana; the server returns 0 with the user in datos, or 1 and an error
        /// when user or password is empty.
        /// </summary>
        private int Ingresar(string clave, out object datos, out string error)
        {
            return servidor.ProgramLogin(new object[] { "ana", clave }, out datos, out error);
        }

        private void Ingresar()
        {
            object datos;
            string error;
            Assert.Equal(0, Ingresar("secreta", out datos, out error));
        }

        /// <summary>
        /// The new host has no sessions, so the login and the AsignaEmpresa value are gone on the
        /// server, while the static proveedores dictionary keeps its entries.
        /// </summary>
        private void Reiniciar()
        {
            host.Abort();
            host = Servicio.Abrir(puerto);
        }

        [Fact]
        public void ProgramLogin_devuelve_el_usuario_o_el_error_del_servidor()
        {
            object datos;
            string error;
            Assert.Equal(0, Ingresar("secreta", out datos, out error));
            Assert.Equal(new object[] { "ana" }, datos);
            Assert.Equal(1, Ingresar("", out datos, out error));
            Assert.Equal("Usuario o clave vacíos", error);
            Reiniciar();
            Assert.Equal(1, Ingresar("secreta", out datos, out error));
        }

        [Fact]
        public void AS_ApplyUpdates_guarda_lo_que_devuelven_AS_GetRecords_y_AS_GetProviderNames()
        {
            Ingresar();
            int errores, registros;
            object dueno = null;
            object parametros = new object[] { "p" };
            // Provider names carry the port because proveedores is static and shared by every host
            // in the process, which keeps tests apart; the server returns null, which the client
            // is expected to give as DBNull.Value.
            Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("prov" + puerto, "delta", -1, out errores, ref dueno));
            Assert.Equal(0, errores);
            // The server returns the delta stored under this name and sets RecsOut to 1 because it
            // found one.
            Assert.Equal("delta", servidor.AS_GetRecords("prov" + puerto, -1, out registros, 0, "", ref parametros, ref dueno));
            Assert.Equal(1, registros);
            // Keys come joined with commas, so the list is split and only checked for this test's
            // name.
            Assert.Contains("prov" + puerto, ((string)servidor.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void AS_GetParams_AS_RowRequest_y_AS_DataRequest_devuelven_la_respuesta_del_servidor()
        {
            Ingresar();
            object dueno = "d";
            // Each call echoes the provider and its values: "prov" and "d" give "prov:d", and the
            // array {a, b} is joined to "prov:a,b".
            Assert.Equal("prov:d", servidor.AS_GetParams("prov", ref dueno));
            Assert.Equal("prov:fila:2", servidor.AS_RowRequest("prov", "fila", 2, ref dueno));
            Assert.Equal("prov:a,b", servidor.AS_DataRequest("prov", new object[] { "a", "b" }));
        }

        [Fact]
        public void AS_Execute_y_ActualizarSalidas_llegan_al_servidor_y_sus_fallos_son_COMException()
        {
            Ingresar();
            object parametros = "x";
            object dueno = null;
            // The server runs in this process and writes these calls to the console, so output is
            // captured and restored in finally even if a call throws.
            System.IO.TextWriter consola = Console.Out;
            System.IO.StringWriter salida = new System.IO.StringWriter();
            Console.SetOut(salida);
            try
            {
                servidor.AS_Execute("prov", "update t", ref parametros, ref dueno);
                servidor.ActualizarSalidas("P01");
            }
            finally
            {
                Console.SetOut(consola);
            }
            // Built as "ana" + " AS_Execute " + "prov" + ": " + "update t" + " " + "x", that is
            // user, call, provider, CommandText and Params.
            Assert.Contains("ana AS_Execute prov: update t x", salida.ToString());
            Assert.Contains("ana ActualizarSalidas P01", salida.ToString());
            // The server's fault for an empty argument is expected to reach the caller as a
            // COMException carrying the fault text.
            Assert.Contains("CommandText vacío", Assert.Throws<COMException>(() => servidor.AS_Execute("prov", "", ref parametros, ref dueno)).Message);
            Assert.Contains("Código de programa vacío", Assert.Throws<COMException>(() => servidor.ActualizarSalidas("")).Message);
        }

        [Fact]
        public void Generic_BuscarPathProgramaArreglo_y_GenerarRMT_devuelven_codigo_y_arreglos()
        {
            Ingresar();
            object datos;
            Assert.Equal(2, servidor.Generic(new object[] { "a", "b" }, out datos));
            Assert.Equal(new object[] { "a", "b" }, datos);
            servidor.BuscarPathProgramaArreglo(new object[] { "P01" }, "", "A", "ana", out datos);
            Assert.Equal(new object[] { "P01" }, datos);
            Assert.Equal(3, servidor.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void BuscarFechaServidor_devuelve_el_reloj_del_servidor()
        {
            Ingresar();
            // Server and test read the same machine clock, so one minute of slack covers the call
            // time.
            Assert.True(Math.Abs((servidor.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
        }

        [Fact]
        public void AsignaEmpresa_y_EjecutarSQL_devuelven_empresa_y_sentencia_o_el_error()
        {
            Ingresar();
            object datos;
            string error;
            servidor.AsignaEmpresa(new object[] { "E1" });
            Assert.Equal(0, servidor.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
            Assert.Equal(new object[] { "ana", "E1", "select 1" }, datos);
            Assert.Equal(1, servidor.EjecutarSQL(new object[] { "" }, out datos, out error));
            Assert.Equal("Sentencia SQL vacía", error);
        }

        [Fact]
        public void Despues_de_Dispose_una_llamada_es_COMException()
        {
            Ingresar();
            servidor.Dispose();
            Assert.Throws<COMException>(() => servidor.BuscarFechaServidor());
        }

        [Fact]
        public void Las_entradas_DBNull_y_null_se_envian_convertidas()
        {
            Ingresar();
            int registros;
            object parametros = DBNull.Value;
            object dueno = null;
            object datos;
            // Nothing was stored under this name, so the result is null with 0 records, and the
            // DBNull parameters are expected to come back as "".
            Assert.Null(servidor.AS_GetRecords("vacio" + puerto, -1, out registros, 0, null, ref parametros, ref dueno));
            Assert.Equal(0, registros);
            Assert.Equal("", parametros);
            // DBNull is expected to reach the server as a one-element array holding "", so the
            // join gives "prov:" and Generic returns length 1 with datos {""}.
            Assert.Equal("prov:", servidor.AS_DataRequest("prov", DBNull.Value));
            Assert.Equal(1, servidor.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, datos);
        }

        [Fact]
        public void Una_llamada_sin_ingresar_es_COMException_con_el_texto_del_servidor()
        {
            object datos;
            string error;
            Assert.Contains("ingrese de nuevo", Assert.Throws<COMException>(() => servidor.EjecutarSQL(new object[] { "select 1" }, out datos, out error)).Message);
        }

        [Fact]
        public void Reconecta_ingresa_de_nuevo_y_repite_la_llamada()
        {
            Ingresar();
            object sql = new object[] { "select 1" };
            object datos;
            string error;
            servidor.AsignaEmpresa(new object[] { "E1" });
            Reiniciar();
            // The client is expected to reconnect, log in again as ana and repeat the call; the
            // company is null because the new session never received AsignaEmpresa.
            Assert.Equal(0, servidor.EjecutarSQL(sql, out datos, out error));
            Assert.Equal(new object[] { "ana", null, "select 1" }, datos);
            int registros;
            object parametros = DBNull.Value;
            object dueno = null;
            Reiniciar();
            Assert.Null(servidor.AS_GetRecords("vacio" + puerto, -1, out registros, 0, "", ref parametros, ref dueno));
        }

        [Fact]
        public void Reconexion_con_ingreso_rechazado_es_COMException_con_el_texto_del_servidor()
        {
            object datos;
            string error;
            Assert.Equal(1, Ingresar("", out datos, out error));
            Reiniciar();
            // The repeated login uses the last credentials given, which were rejected, so the
            // server's error text is expected as the COMException message.
            Assert.Equal("Usuario o clave vacíos", Assert.Throws<COMException>(() => servidor.EjecutarSQL(new object[] { "select 1" }, out datos, out error)).Message);
        }
    }
}
