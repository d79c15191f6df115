// Stand-in for the KNmEscarWCF application server of Kactus (not a rebuild): hosts the project's contract and answers each call from what it receives.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using KNmEscarBD.ServiceReference;

namespace KNmEscarWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servicio : IKNmEscarWCF
    {
        private static readonly Dictionary<string, object> proveedores = new Dictionary<string, object>();
        private string usuario;
        private object empresa;

        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(Servicio));
            host.AddServiceEndpoint(typeof(IKNmEscarWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + puerto + "/KNmEscarWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            int puerto = args.Length > 0 ? int.Parse(args[0]) : 8523;
            Abrir(puerto);
            Console.WriteLine("KNmEscarWCF (stand-in) en net.tcp://localhost:" + puerto + "/KNmEscarWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        private void Sesion()
        {
            if (usuario == null)
            {
                throw new FaultException("Sesión sin ingreso: ingrese de nuevo con ProgramLogin");
            }
        }

        private static void Exigir(string texto, string mensaje)
        {
            if (String.IsNullOrEmpty(texto))
            {
                throw new FaultException(mensaje);
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = null;
            if (String.IsNullOrEmpty(pDataIN[0] as string) || String.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "Usuario o clave vacíos";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Sesion();
            lock (proveedores) { proveedores[ProviderName] = Delta; }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Sesion();
            object datos;
            lock (proveedores) { proveedores.TryGetValue(ProviderName, out datos); }
            RecsOut = datos == null ? 0 : 1;
            return datos;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Sesion();
            return ProviderName + ":" + String.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Sesion();
            lock (proveedores) { return String.Join(",", proveedores.Keys); }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Sesion();
            return ProviderName + ":" + OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Sesion();
            return ProviderName + ":" + Row + ":" + RequestType;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Sesion();
            Exigir(CommandText, "CommandText vacío");
            Console.WriteLine(usuario + " AS_Execute " + ProviderName + ": " + CommandText + " " + Params);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Sesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion();
            Exigir(pStCodProg, "Código de programa vacío");
            Console.WriteLine(usuario + " ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion();
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Sesion();
            pDataOUT = null;
            pStError = null;
            if (String.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            pDataOUT = new object[] { usuario, empresa, pDataIN[0] };
            return 0;
        }
    }
}
