/*
 * Exposes a COM-visible object that forwards calls from COM clients to a remote WCF service
 * through the proxy held in com. It converts COM arguments into the object arrays the contract
 * expects and turns WCF failures into COMException. Set_Appserver must run first, since it builds
 * the proxy and records the server and port; ProgramLogin then records the login payload.
 * InicializaServer uses those three stored values to rebuild the proxy and log in again, which
 * several methods do once after a CommunicationException or TimeoutException before repeating the
 * call. Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;

namespace KAcPamafBD
{
    /// <summary>
    /// COM interface for the operations outside Midas.IAppServer. COM clients bind to the fixed
    /// Guid, so changing it breaks clients registered against it.
    /// </summary>
    [Guid("DEA78CE6-296D-484C-AA83-31AFD838037F")]
    [ComVisible(true)]
    public interface IKAcPamaf
    {
        /// <summary>
        /// Must be called before any other member, since it creates the proxy that every other
        /// method uses.
        /// </summary>
        void Set_Appserver(string pStServidor, string pStPuerto);
        /// <summary>
        /// Returns the service's status code; InicializaServer treats 1 as a failed login and
        /// throws.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int GenerarReporte(object pDataIn, out object pDataOut, out string pStError);
    }

    /// <summary>
    /// ClassInterfaceType.AutoDual also exposes the public members as a dual class interface, and
    /// late-bound clients create the object through the ProgId; the class implements
    /// Midas.IAppServer alongside IKAcPamaf.
    /// </summary>
    [Guid("2F03C218-BF94-4000-A327-D8A5CB4562DF")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("KAcPamafBD.KAcPamaf")]
    public class KAcPamaf : Midas.IAppServer, IKAcPamaf, IDisposable
    {
        /// <summary>
        /// WCF proxy created by Set_Appserver and replaced on each reconnection; every forwarding
        /// method and Dispose read it.
        /// </summary>
        private ServiceReference.IKAcPamafWCF com;
        /// <summary>
        /// Spanish text saying the inactivity time has been exceeded and asking the user to log in
        /// again; it is appended to the exception type name when a timeout or communication failure
        /// is reported instead of retried.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        //variables globales
        object g_data_in, g_data_out;
        /// <summary>
        /// g_servidor and g_puerto are kept by Set_Appserver so the proxy can be rebuilt;
        /// g_Txterror receives the error text of the replayed login.
        /// </summary>
        string g_Txterror, g_servidor, g_puerto;

        public KAcPamaf()
        {
        }

        /// <summary>
        /// Rebuilds the proxy from the stored server and port, then repeats the last login with the
        /// stored payload, so Set_Appserver and ProgramLogin must have been called earlier. A login
        /// status of 1 becomes a COMException carrying the service's error text; any other status
        /// lets the caller go on to its retry.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            int ok = this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
            if (ok == 1)
                throw new COMException(g_Txterror);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors,
          out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its clause must stay first. A
            // fault reported by the service is passed on as a COMException, while only transport
            // failures and timeouts lead to a reconnect and one more attempt.
            try
            {
                object l_obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM clients receive as a
                // Variant null.
                if (l_obj == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return l_obj;
                }
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnect and retry once. An exception thrown inside this catch block is not
                // handled by the later catch clauses of the same try, so it leaves the method
                // unwrapped.
                this.InicializaServer();
                object l_obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (l_obj == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return l_obj;
                }
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                object l_obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (l_obj == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return l_obj;
                }
            }
            catch (Exception Ex)
            {
                // Other failures become a COMException whose text is the exception type's full
                // name followed directly by its message, with no separator.
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Normalizes COM arguments for the contract, whose Params is object[]. A null
            // CommandText becomes an empty string, and a DBNull Params becomes an empty string
            // that is then wrapped. For example, Params = 5 gives pDataIn = {5}, DBNull gives
            // {""}, and an existing object[] is passed as it is.
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] pDataIn;

            if (Params is object[] && !(Params is DBNull))
            {
                pDataIn = (object[])Params;
            }
            else
            {
                pDataIn = new object[1];
                pDataIn[0] = Params;
            }
            try
            {
                object l_obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pDataIn, ref OwnerData);
                // Params is reset to an empty string after the call, so the caller does not
                // receive the array the service returns through pDataIn.
                Params = "";
                return l_obj;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Same single reconnect-and-retry as AS_ApplyUpdates, reusing the already
                // normalized pDataIn.
                this.InicializaServer();
                object l_obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pDataIn, ref OwnerData);
                Params = "";
                return l_obj;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                object l_obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pDataIn, ref OwnerData);
                Params = "";
                return l_obj;
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] pDataIn;

            // DBNull is sent as a one-element array holding an empty string. Any other value must
            // already be an object[]; this cast runs before the try, so a wrong type reaches the
            // caller as InvalidCastException rather than COMException.
            if (Data is DBNull)
            {
                pDataIn = new object[1];
                pDataIn[0] = "";
            }
            else
            {
                pDataIn = (object[])Data;
            }
            try
            {
                return com.AS_DataRequest(ProviderName, pDataIn);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Only communication failures are retried here; a timeout is reported with the
                // inactivity message instead.
                this.InicializaServer();
                return com.AS_DataRequest(ProviderName, pDataIn);
            }

            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by reference, so a value the service sets comes back to the
                // COM caller.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException Ex)
            {
                // AS_Execute never reconnects. A communication failure is reported with its own
                // message, without the type name.
                throw new COMException(Ex.Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            // Server and port are recorded before the proxy is built, so InicializaServer can
            // later repeat this call with the same values.
            g_servidor = pStServidor;
            g_puerto = pStPuerto;
            // Each call replaces com with the Channel of a new ServiceWrapper.
            com = new ServiceWrapper<ServiceReference.IKAcPamafWCF>(pStServidor, pStPuerto).Channel;
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The payload is stored before the cast and the call, so even a failed login
                // leaves it as the data a later reconnection will replay.
                g_data_in = p_data_in;
                // A payload that is not an object[] makes this cast throw, and the last catch
                // clause reports that as a COMException with the bare message.
                object[] pDataIn = (object[])p_data_in;
                object[] pDataOut;
                int recOk = com.ProgramLogin(pDataIn, out pDataOut, out p_txtError);
                p_data_out = pDataOut;
                return recOk;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                // Communication and timeout failures do not throw here. The method returns 0, sets
                // p_data_out to the integer 0 and puts the exception message in p_txtError.
                p_data_out = 0;
                p_txtError = cex.Message;
                return 0;
            }
            catch (TimeoutException tex)
            {
                p_data_out = 0;
                p_txtError = tex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] l_pDataIN;
            // DBNull becomes {""} as in AS_DataRequest; other values must be object[], and a
            // failed cast here is outside the try. Generic never reconnects, and both
            // communication failures and timeouts report the inactivity message.
            if (pDataIN is DBNull)
            {
                l_pDataIN = new object[1]; l_pDataIN[0] = "";
            }
            else
            {
                l_pDataIN = (object[])pDataIN;
            }
            try
            {
                object[] pDataOut;
                int recOk = com.Generic(l_pDataIN, out pDataOut);
                pDataOUT = pDataOut;
                return recOk;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException Ex)
            {
                throw new COMException(Ex.GetType().FullName + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);            
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }

            catch (System.ServiceModel.CommunicationException Ex)
            {
                // This and the following methods separate the type name from the text with two
                // spaces and do not reconnect, except EjecutarSQL.
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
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
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The program array must be an object[]; the cast is inside the try, so a wrong
                // type is reported as a COMException.
                object[] pDataIn = (object[])pArrPrograma;
                object[] pDataOut;
                com.BuscarPathProgramaArreglo(pDataIn, pStParams, pStTipUsua, pStCodUsua, out pDataOut);
                pDataOUT = pDataOut;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pDataIn = (object[])pDataIN;
                return com.GenerarRMT(pDataIn);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pDataIn = (object[])pDataIN;
                com.AsignaEmpresa(pDataIn);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataIn = (object[])pDataIN;
                object[] pDataOut;
                int recOk = com.EjecutarSQL(pDataIn, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return recOk;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // EjecutarSQL is the only member of IKAcPamaf that reconnects and retries after a
                // communication failure or timeout.
                this.InicializaServer();
                // The cast is repeated because the pDataIn declared in the try block is out of
                // scope in this catch block.
                object[] pDataIn = (object[])pDataIN;
                object[] pDataOut;
                int recOk = com.EjecutarSQL(pDataIn, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return recOk;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                object[] pDataIn = (object[])pDataIN;
                object[] pDataOut;
                int recOk = com.EjecutarSQL(pDataIn, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return recOk;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarReporte(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] pDataIN = (object[])pDataIn;
                object[] pDataOUT;
                int recOk = com.GenerarReporte(pDataIN, out pDataOUT, out pStError);
                pDataOut = pDataOUT;
                return recOk;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (System.ServiceModel.CommunicationException Ex)
            {
                // Report generation is not retried; communication failures and timeouts both
                // surface as the inactivity message.
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Cierra todas las conexiones abiertas del componente
        /// </summary>
        public void Dispose()
        {
            // Closing a faulted WCF channel throws, so a faulted channel is aborted while any
            // other is closed gracefully. The cast requires the proxy to implement IClientChannel.
            if (com != null)
            {
                System.ServiceModel.IClientChannel channel = (System.ServiceModel.IClientChannel)com;
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }
    }
}
