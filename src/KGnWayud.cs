/*
 * Bridges COM clients to a session-based WCF service: each COM call is forwarded over the channel
 * in com, with COM values such as DBNull turned into object arrays on the way in. Set_Appserver
 * must run first, since it builds that channel and keeps its two arguments, and ProgramLogin keeps
 * its input as well. When a forwarded call hits a communication error or timeout, several methods
 * call InicializaServer, which replays both calls on a new channel, and then send the request once
 * more. Other errors caught around the forwarded call are rethrown as COMException, while
 * ProgramLogin reports transport errors through its return value.
 */
using KGnWayudBD.ServiceReference;
using KactusDiscovery;
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
namespace KGnWayudBD
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KGnWayudBD.KGnWayud")]
    [Guid("424B7574-ECF9-4154-8ECA-DE210D3C68B3")]
    public class KGnWayud : IKGnWayud, IAppServer, IDisposable
    {
        #region Variables privadas

        /// <summary>
        /// Service proxy, null until Set_Appserver runs and replaced by every later Set_Appserver
        /// call, including the one InicializaServer makes.
        /// </summary>
        IKGnWayudWCF com;

        /// <summary>
        /// Placed after the exception type name in several of the errors raised for a communication
        /// error or timeout that is not retried.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Last input given to ProgramLogin, replayed by InicializaServer; null until the first
        /// login.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// These two fields receive the output and error text of the login that InicializaServer
        /// replays, and it uses them to decide whether to throw.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// These two fields hold the arguments of the last Set_Appserver call, so InicializaServer
        /// can build the same channel again.
        /// </summary>
        private string g_valueA;
        private string g_valueB;

        #endregion
        #region IAppServer implementation

        /// <summary>
        /// Rebuilds the channel and logs in again with the stored values so the calling method can
        /// repeat its request. When that login fails, it throws, and the COMException leaves the
        /// caller's catch block.
        /// </summary>
        private void InicializaServer()
        {
            // The channel is built first because the replayed login has to run on the new channel,
            // not on the one that just failed.
            Set_Appserver(g_valueA, g_valueB);
            // A result of 1 is a rejected login. ProgramLogin also returns 0 on a transport error,
            // with 0 in place of the output array, so that case is a failed login too.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || g_data_out is int)
            {
                // The text is the server's login error, or the transport exception's message when
                // ProgramLogin caught one.
                throw new COMException(g_Txterror);
            }
        }

        #region IAppServer Members

        /// <summary>
        /// Forwards an update and maps a null result to DBNull.Value for the COM caller. A
        /// communication error or timeout leads to one reconnect and one retry; an exception from
        /// the retry is not caught here and leaves unwrapped.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object DataSalida;
            try
            {

                DataSalida = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (DataSalida == null) { return DBNull.Value; }
                else { return DataSalida; }
            }
            catch (FaultException wf)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // before that one, or server faults would trigger a reconnect and retry.
                throw new COMException(wf.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                DataSalida = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (DataSalida == null) { return DBNull.Value; }
                else { return DataSalida; }
            }
            catch (System.TimeoutException)
            {
                // TimeoutException is not a CommunicationException, so timeouts need their own
                // catch to get the same retry.
                InicializaServer();
                DataSalida = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (DataSalida == null) { return DBNull.Value; }
                else { return DataSalida; }
            }
            catch (Exception e)
            {
                // Type name and message are joined with no separator, e.g.
                // System.InvalidCastExceptionSpecified cast is not valid.
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// A null CommandText becomes an empty string, and Params always goes out as an object
        /// array. Retries work as in AS_ApplyUpdates.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) { CommandText = ""; }
            // A DBNull parameter becomes an empty string, which the next step wraps, so the
            // service receives a one-element array holding an empty string.
            if (Params is DBNull) { Params = ""; }

            object[] oControlDat;
            // An object array passes through as is; any other value, e.g. the integer 5 or null,
            // becomes the single element of a new array.
            if (Params is object[] && Params != DBNull.Value)
            {
                oControlDat = ((object[])Params);
            }
            else
            {
                oControlDat = new object[1] { Params };
            }

            object DataSalida;
            try
            {

                DataSalida = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oControlDat, ref OwnerData);
                // The caller's Params comes back as an empty string, not as the array the service
                // may have returned through oControlDat.
                Params = "";
                return DataSalida;
            }
            catch (FaultException wf)
            {
                throw new COMException(wf.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                DataSalida = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oControlDat, ref OwnerData);
                Params = "";
                return DataSalida;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                DataSalida = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oControlDat, ref OwnerData);
                Params = "";
                return DataSalida;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull, which becomes a one-element array holding an empty string, or an
        /// object array. The cast runs before the try, so any other value raises
        /// InvalidCastException directly to the caller.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] oControlDat;
            if (Data is DBNull)
            {
                oControlDat = new object[1] { "" };
            }
            else
            {
                oControlDat = ((object[])Data);
            }
            try
            {
                return com.AS_DataRequest(ProviderName, oControlDat);
            }
            catch (FaultException wf)
            {
                throw new COMException(wf.Message);
            }
            catch (CommunicationException)
            {
                // Only communication errors are retried here; a timeout is reported with the
                // inactivity text instead.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, oControlDat);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);

            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Reconnects and retries on a communication error but not on a timeout, as AS_DataRequest
        /// does.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException wf)
            {
                throw new COMException(wf.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);

            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// OwnerData is passed by ref, so a value the service sets on it reaches the COM caller;
        /// retry rules match AS_DataRequest.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException wf)
            {
                throw new COMException(wf.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);

            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row is forwarded as received, with no DBNull or array conversion; retry rules match
        /// AS_DataRequest.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException wf)
            {
                throw new COMException(wf.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);

            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// The only AS_ method with no reconnect: a communication error becomes a COMException
        /// carrying that exception's own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException wf)
            {
                throw new COMException(wf.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);

            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        #endregion
        #endregion
        /// <summary>
        /// Returns 0 with the error text on a transport failure instead of throwing; InicializaServer
        /// tells that case by the 0 in p_data_out. The input is stored before the cast so a later
        /// reconnect can replay it.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                // A non-null input that is not an object array fails this cast, and the general
                // catch turns that failure into a COMException carrying only the message.
                object[] optData = (object[])p_data_in;
                object[] optoData;

                // A result of 1 is what InicializaServer treats as a rejected login; the value
                // reaches the caller unchanged.
                int iret = com.ProgramLogin(optData, out optoData, out p_txtError);

                p_data_out = optoData;
                return iret;
            }
            catch (FaultException wf)
            {
                // During a replay by InicializaServer, this COMException passes out of the
                // retrying method's catch block to its COM caller.
                throw new COMException(wf.Message);

            }
            catch (CommunicationException cex)
            {

                p_data_out = 0;
                p_txtError = cex.Message;
                return 0;
            }
            catch (System.TimeoutException tex)
            {

                p_data_out = 0;
                p_txtError = tex.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }



        /// <summary>
        /// DBNull input becomes a one-element array holding an empty string; any other input must
        /// be an object array and is cast before the try. No reconnect is attempted.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] optData;

            if (pDataIN is DBNull)
            {
                optData = new object[] { "" };
            }
            else
            {
                optData = (object[])pDataIN;
            }

            try
            {
                object[] optoData;

                int iret = com.Generic(optData, out optoData);

                pDataOUT = optoData;
                return iret;
            }
            catch (FaultException wf)
            {
                throw new COMException(wf.Message);

            }
            catch (CommunicationException ex)
            {

                // Communication errors and timeouts both report the type name followed by the
                // inactivity text, not the exception's own message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.TimeoutException tex)
            {

                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        /// <summary>
        /// Errors become COMException with two spaces between type name and text, and nothing is
        /// retried.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException wf)
            {
                throw new COMException(wf.Message);

            }
            catch (CommunicationException ex)
            {

                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException tex)
            {

                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException wf)
            {
                throw new COMException(wf.Message);

            }
            catch (CommunicationException ex)
            {

                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException tex)
            {

                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The cast is inside the try, so a non-array input becomes a COMException whose text
        /// starts with System.InvalidCastException and two spaces.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] optData = (object[])pArrPrograma;
                object[] optoDataOUT;

                com.BuscarPathProgramaArreglo(optData, pStParams, pStTipUsua, pStCodUsua, out optoDataOUT);

                pDataOUT = optoDataOUT;

            }
            catch (FaultException wf)
            {
                throw new COMException(wf.Message);

            }
            catch (CommunicationException ex)
            {

                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException tex)
            {

                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


        /// <summary>
        /// Returns the service's integer result; error handling matches BuscarPathProgramaArreglo.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] optData = (object[])pDataIN;

                return com.GenerarRMT(optData);
            }
            catch (FaultException wf)
            {
                throw new COMException(wf.Message);

            }
            catch (CommunicationException ex)
            {

                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException tex)
            {

                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] optData = (object[])pDataIN;
                com.AsignaEmpresa(optData);
            }
            catch (FaultException wf)
            {
                throw new COMException(wf.Message);

            }
            catch (CommunicationException ex)
            {

                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException tex)
            {

                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// On a communication error or timeout, reconnects through InicializaServer and sends the
        /// request once more.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {

            try
            {
                object[] optData = (object[])pDataIN;
                object[] optoData;

                int iret = com.EjecutarSQL(optData, out optoData, out pStError);


                pDataOUT = optoData;
                return iret;
            }
            catch (FaultException wf)
            {
                throw new COMException(wf.Message);

            }
            catch (CommunicationException)
            {
                InicializaServer();
                // optData and optoData were declared inside the try block and are out of scope
                // here, so the input is cast again.
                object[] optData = (object[])pDataIN;
                object[] optoData;

                int iret = com.EjecutarSQL(optData, out optoData, out pStError);


                pDataOUT = optoData;
                return iret;

            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object[] optData = (object[])pDataIN;
                object[] optoData;

                int iret = com.EjecutarSQL(optData, out optoData, out pStError);


                pDataOUT = optoData;
                return iret;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Must run before any other call, since com is null until here; each call replaces the
        /// channel with one built from the two values.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            com = new ServiceWrapper<IKGnWayudWCF>(valueA, valueB).Channel;
        }


        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// A faulted channel is aborted because Close on a faulted WCF channel throws. The casts
        /// need the proxy to implement IClientChannel.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
    }
}
