/*
 * Exposes a WCF service to COM clients by forwarding each COM call over a session channel that
 * Set_Appserver builds, and reporting most failures as COMException. Several methods first
 * normalise COM arguments, replacing DBNull with empty strings or wrapping values in object
 * arrays, because the service contract expects object[]. Set_Appserver and ProgramLogin must run
 * first, since both keep their inputs in fields. After a CommunicationException some methods call
 * InicializaServer, which rebuilds the channel and replays the stored login before sending the
 * request once more. Dispose closes the channel, or aborts it when it has faulted.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using System.ServiceModel;


namespace KBiAumcaBD
{
    /// <summary>
    /// AutoDual generates a class interface that COM clients can bind to early or late, in addition
    /// to IKBiAumca; the ProgId is the name used to create the object from late-bound code.
    /// </summary>
    [Guid("DBD161AD-C3A1-4920-B34A-2579A2B1EE5E")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("KBiAumcaBD.KBiAumca")]
    public class KBiAumca : IKBiAumca, Midas.IAppServer, IDisposable
    {

        /// <summary>
        /// Channel proxy to the service, null until Set_Appserver runs. Any call made before then
        /// fails with a NullReferenceException, which the general catch turns into a COMException.
        /// The proxy is replaced each time InicializaServer reconnects.
        /// </summary>
        ServiceReference.IKBiAumcaWCF com;
        /// <summary>
        /// Appended after the exception's type name when a call times out or loses its connection.
        /// Some methods put two spaces between the two parts and others none, e.g.
        /// "System.TimeoutException" followed directly by this text.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// These hold the last login input and the endpoint strings, so that InicializaServer can
        /// rebuild the channel and log in again without the caller; g_data_out and g_Txterror only
        /// receive the replayed login's outputs.
        /// </summary>
        object g_data_in;        
        object g_data_out;
        string g_Txterror;
        string g_valueA;
        string g_valueB;

        /// <summary>
        /// Left empty because COM creation needs a public parameterless constructor; no channel
        /// exists until Set_Appserver is called.
        /// </summary>
        public KBiAumca()
        {
                        
        }

        /// <summary>
        /// Rebuilds the channel from the saved strings and replays the saved login. The contract
        /// requires a session, so a new channel starts a fresh session that must be logged in
        /// again. Only a return value of 1 counts as failure. ProgramLogin returns 0 when it cannot
        /// reach the service, so that case does not stop the caller's retry.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);                        
            if   (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1) 
                throw new COMException(g_Txterror);
        }

        public void Set_Appserver(string valueA, string valueB)
        {
            // The previous channel is aborted rather than closed, which drops it at once even when
            // it is faulted, a state in which Close would throw.
            if (com != null) ((System.ServiceModel.IClientChannel)com).Abort();
            g_valueA = valueA; g_valueB = valueB;
            // The wrapper is built from the two strings as given, and only its Channel is kept.
            com = new ServiceWrapper<ServiceReference.IKBiAumcaWCF>(valueA, valueB).Channel;            
        }

        #region ImplementaFunciones
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object value = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop hands to the client
                // as a variant null.
                return (value == null) ? DBNull.Value : value;
            }
            catch (FaultException e)
            {
                // This catch has to precede the CommunicationException one, because FaultException
                // derives from it; in the other order, server faults would reconnect and resend
                // instead of reaching the client.
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // The request is sent once more after reconnecting. If this second attempt fails,
                // the exception leaves the method unconverted, because it is thrown from inside a
                // catch block.
                InicializaServer();
                object value = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (value == null) ? DBNull.Value : value;
            }
            catch (TimeoutException e)
            {
                // The server may already have applied the delta, so it is not sent again; the
                // channel is rebuilt for the next call.
                InicializaServer();
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                // Any other error, such as a NullReferenceException before Set_Appserver, is
                // reported as its type name directly followed by its message.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The contract takes a string and an object[], so COM empties are normalised: a null
            // command becomes "", and a DBNull parameter becomes "" before it is wrapped.
            if (CommandText == null) { CommandText = ""; }
            if (Params is DBNull) {Params = ""; }            
            // An incoming object[] is passed as is, and any other value is wrapped in a
            // one-element array; for example, DBNull becomes { "" } and a single number 5 becomes
            // { 5 }.
            var ParamsArray = ((Params is object[]) && (!(Params is DBNull))) ? (object[])Params : new object[] { Params };

            
            try
            {
                object value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsArray, ref OwnerData);
                // Params is reset to "" on return, so the caller never gets back the array the
                // service sent through ParamsArray.
                Params = "";
                return value;
            }
            catch (FaultException e)
            {               
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsArray, ref OwnerData);
                Params = "";
                return value;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here rebuilds the channel and repeats the
                // request, and a failure of that repeat propagates unconverted.
                InicializaServer();
                object value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsArray, ref OwnerData);             
                Params = "";
                return value;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            // Data must be DBNull or an object[], and DBNull is sent as { "" }. The cast runs
            // outside the try, so any other type raises an InvalidCastException straight to the
            // caller.
            var DataArray = ( !(Data is DBNull))? (object[]) Data :  new object[] { "" };
            try
            {                
                return com.AS_DataRequest(ProviderName, DataArray);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Retried once on a new channel after a communication failure; a timeout is not
                // retried, and the channel is left as it is.
                return com.AS_DataRequest(ProviderName, DataArray);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams( string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData travels by reference, so the value the service sends back replaces the
                // caller's value.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        { 
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public void AS_Execute(String ProviderName,   String CommandText,  ref Object Params,  ref Object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Neither a communication failure nor a timeout leads to a reconnect or a retry
                // here; both reach the client as a COMException.
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
                        
            try
            {    
                // Stored before the call so that InicializaServer can replay this login after a
                // reconnect, even if this attempt fails.
                g_data_in = p_data_in;
                // The input must be an object[]; any other type gives an InvalidCastException,
                // which the last catch reports as a COMException.
                Object[] Params = (object[])p_data_in;
                object[] dataOut;
                var value = com.ProgramLogin(Params, out dataOut,out p_txtError);
                p_data_out = dataOut;
                return value;

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // A lost connection or a timeout is reported through the out values instead of an
                // exception: the method returns 0, p_data_out holds the integer 0, and p_txtError
                // holds the exception message.
                p_data_out = 0;
                p_txtError = e.Message;                
                return 0;                
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            // A DBNull input is sent as { "" }. Any other value must already be an object[], and
            // because the cast runs before the try, a wrong type throws directly.
            var Params = (pDataIN is DBNull) ? new object[] { "" } :(object[])pDataIN ;
            
            try
            {
                object[] dataOut;
                var value = com.Generic(Params, out dataOut);
                pDataOUT = dataOut;
                return value; 
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // No reconnect is attempted here; a lost connection is reported only with its type
                // name and the inactivity text.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
             
        public DateTime BuscarFechaServidor( )
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // For errors other than faults, the message is the type name, two spaces, then
                // either the fixed text or the exception message. The methods from here down to
                // ManejoTransac share that format.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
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
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // pArrPrograma must be an object[]; the cast is inside the try, so a wrong type
                // comes back as a COMException.
                var Params = (object[]) pArrPrograma;
                object[] dataOut;
                com.BuscarPathProgramaArreglo(Params, pStParams, pStTipUsua, pStCodUsua, out dataOut);
                // pDataOUT is assigned only on success; every error path throws instead.
                pDataOUT = dataOut;                
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        public int  GenerarRMT(object pDataIN)
        {
            try
            {
                var Params = (object[])pDataIN;
                return com.GenerarRMT(Params);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void  AsignaEmpresa(object  pDataIN)
        {
            try
            {
                var Params = (object[])pDataIN;                
                com.AsignaEmpresa(Params);                
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Retried once after a communication failure. After a timeout the statement may already
        /// have run on the server, so the channel is rebuilt but the statement is not sent again.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {            
            try
            {
                var Params = (object[])pDataIN;
                object[] dataOut;
                var value =  com.EjecutarSQL(Params, out dataOut, out pStError);
                pDataOUT = dataOut;
                return value;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Params and dataOut from the try block are out of scope in this catch, so the
                // input is cast again for the retried call.
                var Params = (object[])pDataIN;
                object[] dataOut;
                // A second communication failure, or a COMException from a failed replayed login,
                // propagates from here without conversion.
                var value = com.EjecutarSQL(Params, out dataOut, out pStError);
                pDataOUT = dataOut;
                return value;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        public int ManejoTransac(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                var Params = (object[])pDataIn;
                object[] dataOut;
                var value =  com.ManejoTransac(Params, out dataOut, out pStError);
                pDataOut = dataOut;
                return value;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Transaction calls get no reconnect: any communication failure or timeout ends in
                // a COMException and leaves the channel unchanged.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion

        #region IDisposable Support

        void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        public void Dispose()
        {            
            if (com != null)
            {
                // A faulted channel is aborted because Close on a faulted channel throws; any
                // other channel is closed so the session ends gracefully. With no channel, Dispose
                // does nothing.
                if (((System.ServiceModel.IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }


            }
        }
        #endregion

    }
}
