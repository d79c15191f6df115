/*
 * Exposes a remote service to COM callers by forwarding each call to a WCF channel typed by the
 * IKNmEscarWCF contract, whose service contract requires a session. Set_Appserver must run first,
 * because it builds that channel and records the server and port. ProgramLogin then records the
 * login input so that InicializaServer can rebuild the channel and log in again. The
 * AS_GetRecords, AS_ApplyUpdates and EjecutarSQL methods retry once after a lost connection or
 * timeout, AS_DataRequest, AS_GetProviderNames, AS_GetParams and AS_RowRequest retry only after a
 * lost connection, and the rest report it. Loosely typed COM arguments such as DBNull or a single
 * value are reshaped into the object arrays the contract expects, and every failure reaches the
 * COM caller as a COMException.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using Midas;
using KactusDiscovery;
using KNmEscarBD.ServiceReference;


namespace KNmEscarBD
{
    /// <summary>
    /// COM interface with a fixed GUID, so the interface identity that COM clients bind to stays
    /// the same between builds; it lists the calls beyond the AS_ members of IAppServer.
    /// </summary>
    [Guid("A4D8E924-26F1-4E83-88FC-65BF423D200A")]
    [ComVisible(true)]
    public interface IKNmEscar
    {
        void Set_Appserver(String pStServidor, String pStPuerto);
        Int32 ProgramLogin(Object p_data_in, [Out] out Object p_data_out, [Out] out String p_txtError);
        Int32 Generic(Object pDataIN, [Out] out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, [Out] out Object pDataOUT);
        Int32 GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        Int32 EjecutarSQL(object pDataIN, [Out] out object pDataOUT,  [Out] out string pStError);

    }


    /// <summary>
    /// AutoDual publishes a dual interface, so late-bound and early-bound COM clients can both call
    /// the class through the KNmEscarBD.KNmEscar ProgId.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("6A261144-AD9B-4393-AB9B-A1CD5E20949C")]
    [ProgId( "KNmEscarBD.KNmEscar" )]
    [ComVisible(true)]
    public class KNmEscar : IKNmEscar, IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the service, created by Set_Appserver; any call made before Set_Appserver
        /// runs has no channel to use.
        /// </summary>
        private IKNmEscarWCF com;
        /// <summary>
        /// Login input and output kept from the last ProgramLogin, so InicializaServer can repeat
        /// the same login on a new channel.
        /// </summary>
        private Object g_data_in;
        private Object g_data_out;
        private String g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver, reused when InicializaServer rebuilds the
        /// channel.
        /// </summary>
        private string g_servidor;
        private string g_puerto;

        /// <summary>
        /// Sends a delta to the service, returning DBNull.Value instead of null so the COM caller
        /// always gets a variant it can test.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {

            try
            {
                Object retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null reply becomes DBNull.Value; any other reply is passed through unchanged.
                if (retorno == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return retorno;
                }
            }
            catch (FaultException fe)
            {
                // FaultException derives from CommunicationException, so it must be caught first;
                // otherwise a fault raised by the service would trigger a reconnect and a repeated
                // update.
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
               
                // The connection was lost: build a new channel, log in again with the saved data,
                // then retry once; a second failure is not caught here.
                InicializaServer();
                
                Object retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (retorno == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return retorno;
                }
            }
            catch (TimeoutException)
            {
                // A timeout is handled like a lost connection: reconnect, log in again, and send
                // the delta once more.
                InicializaServer();

                Object retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (retorno == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return retorno;
                }
            }
            catch (Exception ex)
            {
                // The exception type name is prepended to the message so the COM caller can tell
                // which kind of failure occurred.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Fetches records, reshaping the COM Params variant into the object array that the
        /// contract requires.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command text is sent as an empty string.
            if (CommandText == null) { CommandText = ""; }
            // DBNull cannot be sent as a parameter, so it is replaced by an empty string and later
            // wrapped as a one-element array.
            if (Params is DBNull) { Params = ""; }
            object[] parametro;

            // An array is sent as given; any single value is wrapped, e.g. Params = 5 becomes { 5
            // } and DBNull becomes { "" }.
            if (Params is Object[])
            {
                parametro = (Object[])Params;
            }
            else
            {
                parametro = new Object[1];
                parametro[0] = Params;
            }
            
            try
            {
                object retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametro, ref OwnerData);
                // The caller's Params is set to an empty string after the call, so the array sent
                // to the service never flows back into the COM variant.
                Params = ""; 
               
                return retorno;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {

                // Reconnect and retry once with the same parameter array, resetting Params just as
                // the normal path does.
                InicializaServer();

                object retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametro, ref OwnerData);
                Params = "";
                return retorno;

            }
            catch (TimeoutException)
            {
                InicializaServer();

                object retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametro, ref OwnerData);
                Params = "";
                return retorno;

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Sends a data request; the COM Data variant must be an object array or DBNull, and DBNull
        /// is sent as { "" }.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] datos;
            if (!(Data is DBNull)){
               datos = (Object[])Data;
            }else{
               datos =new Object[1];
               datos[0] = "";
            }         
            
            
            try
            {
                return com.AS_DataRequest(ProviderName, datos);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                // Lost connection: reconnect, log in again, and repeat the request once.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, datos);
            }
            catch (TimeoutException te1)
            {
                // A timeout is not retried here; the caller receives the exception type name
                // followed by the fixed inactivity message.
                throw new COMException(te1.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Gets the provider names, retrying once after a lost connection and reporting a timeout
        /// with the inactivity message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException te1)
            {
                throw new COMException(te1.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Forwards the parameter request unchanged; OwnerData travels by reference in both
        /// directions.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException te1)
            {
                throw new COMException(te1.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Forwards a row request with the same reconnect and timeout handling as AS_GetParams.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException te1)
            {
                throw new COMException(te1.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Executes a command without any reconnect: a lost connection is reported using only its
        /// message, and a timeout using the inactivity message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.Message);
            }
            catch (TimeoutException te1)
            {
                throw new COMException(te1.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

 #region "Métodos KactusAutoconsulta"

        /// <summary>
        /// Fixed text added after the exception type name when a lost connection or timeout is
        /// reported instead of being retried.
        /// </summary>
        private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        public KNmEscar()
        {
        }
        /// <summary>
        /// Rebuilds the channel from the saved server and port, then repeats the last login;
        /// ProgramLogin must already have run, or the login is sent with no data.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            // ProgramLogin returns 1 for a failed login, including a connection failure, and its
            // error text becomes the COMException message.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }

        }
        /// <summary>
        /// Must be called before any other member; each call replaces the channel in com with a new
        /// one.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_servidor = pStServidor;
            g_puerto = pStPuerto;

            // The channel reference alone is kept; Dispose later casts it to IClientChannel to
            // close it.
            com = new ServiceWrapper<IKNmEscarWCF>(pStServidor,pStPuerto).Channel;

        }
        #region "Estados del Canal del Proxy"
        private void OnChannelFaulted(Object sender, EventArgs e)
        {
        }
        #endregion
        /// <summary>
        /// Closes the channel; a faulted WCF channel throws if it is closed, so that case is
        /// aborted instead.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }else{
                    ((IClientChannel)com).Close(); 
                }                
            }
        }
#endregion

        /// <summary>
        /// Logs in through the service; 1 means failure and p_txtError carries the reason.
        /// </summary>
        public Int32 ProgramLogin(object p_data_in, [Out] out Object p_data_out, [Out] out String p_txtError)
        {
            try
            {
                // Saved before the cast and the call, so InicializaServer replays this input even
                // if the login fails.
                g_data_in = p_data_in;
                // The COM argument must be an object array; any other type is reported through the
                // general catch.
                Object[] metodo = (Object[])p_data_in;
                Object[] retorno;
                int retor = com.ProgramLogin(metodo, out  retorno,out p_txtError);
                 p_data_out = retorno ;
                 return retor; 
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                // A connection failure or timeout is returned as a failed login with code 1
                // instead of being thrown, and p_data_out is set to 0.
                p_data_out = 0;
                p_txtError = ce.Message;
                return 1;
            }
            catch (TimeoutException te1)
            {
                p_data_out = 0;
                p_txtError = te1.Message;
                return 1;
            }
            catch (Exception ex)
            {
                // Only the message is passed on here, without the exception type name.
                throw new COMException(ex.Message);
            }

        }
        /// <summary>
        /// Runs a general service call; DBNull input is sent as { "" }, and any other input must be
        /// an object array.
        /// </summary>
        public Int32 Generic(object pDataIN, [Out] out Object pDataOUT)
        {
            Object[] metodo;
            // The DBNull check runs outside the try, but a failed cast on that line is still
            // outside it, so it reaches the caller as an InvalidCastException.
            if (pDataIN is DBNull)
            {
                metodo = new Object[1];
                metodo[0] = "";
            }else
            {
                metodo = (Object[])pDataIN;
            }
           
            try
            {
                 Object[] retorno;
                 int retor = com.Generic(metodo, out retorno);
                 pDataOUT = retorno;
 
                return retor;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                // A lost connection is not retried here; it is reported with the inactivity
                // message, as a timeout is.
                throw new COMException(ce.GetType().FullName + MensajeInactividad);
                
            }
            catch (TimeoutException te1)
            {
                throw new COMException(te1.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Returns the server's date and time; every failure becomes a COMException, and two spaces
        /// separate the type name from the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();               
            }           
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                // The session is not rebuilt here; the caller must start again.
                throw new COMException(ce.GetType().FullName + "  " + MensajeInactividad);                
            }
            catch (TimeoutException te1)
            {
                throw new COMException(te1.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                 com.ActualizarSalidas(pStCodProg);             
            }           
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException te1)
            {
                throw new COMException(te1.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Looks up program paths for the given array, parameters and user; the array returned by
        /// the service is handed back through pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, [Out] out Object pDataOUT)
        {
            try
            {
                // The cast happens inside the try, so an argument that is not an array becomes a
                // COMException naming InvalidCastException.
                Object[] arrPrograma = (Object[])pArrPrograma;
                Object[] retorno;

                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out  retorno);
                pDataOUT = retorno;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException te1)
            {
                throw new COMException(te1.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Returns the service result for the given object array, with no retry on any failure.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((Object[])pDataIN);

                
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException te1)
            {
                throw new COMException(te1.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Sends the object array to the service, with no result and no retry.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((Object[])pDataIN);

                
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException te1)
            {
                throw new COMException(te1.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Runs SQL through the service; the integer result and pStError come from the service, and
        /// a lost connection or timeout gets one reconnect and retry.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] metodo = (Object[])pDataIN;
                Object[] retorno;
                int retor = com.EjecutarSQL(metodo, out retorno, out pStError);
                pDataOUT =  retorno; 
                return retor;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                // The session is rebuilt before the input is cast again and the call is repeated;
                // if the retry fails too, that exception is not wrapped.
                InicializaServer();
                Object[] metodo = (Object[])pDataIN;
                Object[] retorno;
                int retor = com.EjecutarSQL(metodo, out retorno, out pStError);
                pDataOUT =  retorno; 
                return retor;

            }
            catch (TimeoutException)
            {
                InicializaServer();
                Object[] metodo = (Object[])pDataIN;
                Object[] retorno;
                int retor = com.EjecutarSQL(metodo, out retorno, out pStError);
                pDataOUT =  retorno; 
                return retor;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
    }
}
