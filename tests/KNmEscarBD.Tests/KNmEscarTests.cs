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
        private readonly string puerto;
        private ServiceHost host;
        private readonly KNmEscar servidor = new KNmEscar();

        public KNmEscarTests()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            host = Servicio.Abrir(int.Parse(puerto));
            servidor.Set_Appserver("localhost", puerto);
        }

        public void Dispose()
        {
            servidor.Dispose();
            host.Abort();
        }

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

        private void Reiniciar()
        {
            host.Abort();
            host = Servicio.Abrir(int.Parse(puerto));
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
        }
    }
}
