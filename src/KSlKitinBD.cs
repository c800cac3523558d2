/*
 * Exposes a COM object whose Midas-style data calls and business calls are each forwarded to one
 * WCF channel, `com`, turning WCF failures into COMException for the COM caller. Set_Appserver
 * must run first, since it builds the channel and saves its two arguments. ProgramLogin then saves
 * the login input, so InicializaServer can later rebuild the channel and replay the login. Some
 * methods, on a CommunicationException or TimeoutException, call InicializaServer and repeat the
 * call once; the others only rethrow.
 */
using System;
using KactusDiscovery;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KSlKitinBD.ServiceReference;

namespace KSlKitinBD
{
    /// <summary>
    /// The fixed Guid keeps the COM interface ID stable across builds, so clients compiled against
    /// it keep binding.
    /// </summary>
    [Guid("8AC38E60-C299-4BD3-961B-EABB7C38612A")]
    [ComVisible(true)]
    public interface IKSlKitin
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual exposes the class members to both early- and late-bound COM clients, and the ProgId
    /// lets scripts create it by name.
    /// </summary>
    [Guid("40F07EF1-4AC5-42B5-A5BE-38296057C388")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KSlKitinBD.KSlKitin")]
    public class KSlKitin : IKSlKitin, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Fixed inactivity text sent to COM callers in place of the WCF message on most timeouts,
        /// and on communication failures in the business methods.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// The single session channel owned by this instance, replaced by Set_Appserver and closed
        /// or aborted by Dispose.
        /// </summary>
        private IKSlKitinWCF com;

        #region "DATA ACCESS"

        /// <summary>
        /// FaultException is caught before CommunicationException because it derives from it;
        /// TimeoutException is a separate type and needs its own catch. The repeat call inside a
        /// catch is outside the try, so an exception it throws reaches the caller unconverted.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object oData;
                oData = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop passes as a null
                // variant.
                if (oData == null) { return DBNull.Value; } else { return oData; }
            }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException e)
            { InicializaServer(); object oData; oData = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData); if (oData == null) { return DBNull.Value; } else { return oData; }; }
            catch (TimeoutException e)
            { InicializaServer(); object oData; oData = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData); if (oData == null) { return DBNull.Value; } else { return oData; }; }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }

        /// <summary>
        /// Normalizes the COM inputs before the call: null CommandText becomes "", and a DBNull
        /// Params becomes "" and then the one-element array {""}.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) { CommandText = ""; }
            if (Params is System.DBNull) { Params = ""; }

            object[] Params2;
            // A non-array value is wrapped, so an int 5 is sent as {5}, while an array passes
            // through unchanged.
            if (Params is object[]) { Params2 = (object[])Params; } else { Params2 = new object[] { Params }; }

            try
            {   object oData;
                oData = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params2, ref OwnerData);
                // The caller's ref Params always comes back as "", not as the array the service
                // filled into Params2.
                Params = "";
                return oData;
            }
            catch (FaultException e) 
                {throw new COMException(e.Message);}
            catch (CommunicationException e)
                { InicializaServer(); object oData; oData = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params2, ref OwnerData); Params = ""; return oData;}
            catch (TimeoutException e)
                { InicializaServer(); object oData; oData = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params2, ref OwnerData); Params = ""; return oData; }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }
        /// <summary>
        /// Retries only on CommunicationException; a timeout is reported with the inactivity text
        /// instead.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] Data2;
            // This cast runs before the try, so a non-array, non-DBNull Data raises
            // InvalidCastException directly rather than a COMException.
            if (!(Data is DBNull)) { Data2 = (object[])Data; } else { Data2 = new object[] { "" }; }
            try
            {   return com.AS_DataRequest(ProviderName, Data2);
            }
            catch (FaultException e)
            {throw new COMException(e.Message);}
            catch (CommunicationException e)
            {InicializaServer();return com.AS_DataRequest(ProviderName, Data2);}
            catch (TimeoutException e)
            {throw new COMException(e.GetType().FullName + Message);}
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e){throw new COMException(e.Message);}
            catch (CommunicationException e){InicializaServer();return com.AS_GetProviderNames();}
            catch (TimeoutException e){throw new COMException(e.GetType().FullName + Message);}
            catch (Exception e){throw new COMException(e.GetType().FullName + e.Message);}
        }
        /// <summary>
        /// Same error mapping as AS_GetProviderNames: one retry on a communication failure,
        /// inactivity text on a timeout.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e){throw new COMException(e.Message);}
            catch (CommunicationException e){InicializaServer();return com.AS_GetParams(ProviderName, ref OwnerData);}
            catch (TimeoutException e){throw new COMException(e.GetType().FullName + Message);}
            catch (Exception e){throw new COMException(e.GetType().FullName + e.Message);}
        }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e){throw new COMException(e.Message);}
            catch (CommunicationException e){InicializaServer();return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);}
            catch (TimeoutException e){throw new COMException(e.GetType().FullName + Message);}
            catch (Exception e){throw new COMException(e.GetType().FullName + e.Message);}
        }
        /// <summary>
        /// Never retried; a communication failure becomes a COMException carrying the WCF message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e){throw new COMException(e.Message);}
            catch (CommunicationException e){throw new COMException(e.Message);}
            catch (TimeoutException e){throw new COMException(e.GetType().FullName + Message);}
            catch (Exception e){throw new COMException(e.GetType().FullName + e.Message);}
        }
        #endregion
        #region "BUSINESS ACCESS"
        /// <summary>
        /// Login state saved for InicializaServer: the last ProgramLogin input, its output and
        /// error text, and the two Set_Appserver arguments.
        /// </summary>
        object g_data_in;
        object g_data_out;
        String g_Txterror;
        String g_valueA; String g_valueB;

        /// <summary>
        /// Assumes Set_Appserver and ProgramLogin have already run, since it rebuilds the channel
        /// and replays the login from the saved fields.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            // Only a login result of 1 is treated as failure. A ProgramLogin that swallowed a
            // communication error returns 0, so InicializaServer returns normally and the retry
            // then meets the channel error.
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Communication and timeout failures are not thrown. They return 0, with p_data_out set to
        /// the boxed int 0 and the error text in p_txtError, so callers must check the text as well
        /// as the result.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            // The input is saved before the cast and the call, so a later replay uses it even if
            // this login fails.
            try
            {   g_data_in = p_data_in;
                var pDataIN = (object[])p_data_in; 
                object[] pDataOUT; 
                int pResult = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError); 
                p_data_out = pDataOUT;
                return pResult;
            }
            catch (FaultException e){throw new COMException(e.Message);}
            catch (CommunicationException e) { p_data_out = 0; p_txtError = e.Message; return 0; }
            catch (TimeoutException e){p_data_out = 0;p_txtError = e.Message; return 0;}
            catch (Exception e) {throw new COMException(e.Message);}
        }

        /// <summary>
        /// A DBNull input is sent as {""}. This cast is before the try, so a non-array input raises
        /// InvalidCastException unconverted. Communication and timeout failures are not retried
        /// here.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        { 
                object[] pDataIN2; 
                if (pDataIN is DBNull) { pDataIN2 = new object[] { "" }; }else { pDataIN2 = (object[])pDataIN; }
                try
                {   object[] pDataOUT2;
                    int pResult = com.Generic(pDataIN2, out pDataOUT2);
                    pDataOUT = pDataOUT2;
                    return pResult;
                }
                catch (FaultException e){throw new COMException(e.Message);}
                catch (CommunicationException e){ throw new COMException(e.GetType().FullName + Message);}
                catch (TimeoutException e){ throw new COMException(e.GetType().FullName + Message);}
                catch (Exception e){throw new COMException(e.GetType().FullName + e.Message);}
        }
        /// <summary>
        /// In this region, converted messages put two spaces between the exception type name and
        /// the text, while the data-access methods join them directly.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            { throw new COMException(e.Message); }
            catch (CommunicationException e)
            { throw new COMException(e.GetType().FullName + "  " + Message); }
            catch (TimeoutException e)
            { throw new COMException(e.GetType().FullName + "  " + Message); }
            catch (Exception e)
            { throw new COMException(e.GetType().FullName + "  " + e.Message); }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {throw new COMException(e.Message);}
            catch (CommunicationException e)
            {throw new COMException(e.GetType().FullName + "  " + Message);}
            catch (TimeoutException e)
            {throw new COMException(e.GetType().FullName + "  " + Message);}
            catch (Exception e)
            {throw new COMException(e.GetType().FullName + "  " + e.Message);}
        }

        /// <summary>
        /// The cast of pArrPrograma is inside the try, so a non-array argument ends in the general
        /// catch as a COMException naming InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {   object[] pDataOUT2;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUT2);
                pDataOUT = pDataOUT2;
            }
            catch (FaultException e)
            {throw new COMException(e.Message);}
            catch (CommunicationException e)
            {throw new COMException(e.GetType().FullName + "  " + Message);}
            catch (TimeoutException e)
            {throw new COMException(e.GetType().FullName + "  " + Message);}
            catch (Exception e)
            {throw new COMException(e.GetType().FullName + "  " + e.Message);}
        }

        /// <summary>
        /// Returns the service's int result unchanged; like the other business methods, it never
        /// retries.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {   return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException e)
            {throw new COMException(e.Message);}
            catch (CommunicationException e)
            {throw new COMException(e.GetType().FullName + "  " + Message);}
            catch (TimeoutException e)
            {throw new COMException(e.GetType().FullName + "  " + Message);}
            catch (Exception e)
            {throw new COMException(e.GetType().FullName + "  " + e.Message);}
        }

        /// <summary>
        /// Same conversion as GenerarRMT: casting errors and every WCF failure reach the caller as
        /// COMException.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException e)
            {throw new COMException(e.Message);}
            catch (CommunicationException e)
            {throw new COMException(e.GetType().FullName + "  " + Message);}
            catch (TimeoutException e)
            {throw new COMException(e.GetType().FullName + "  " + Message);}
            catch (Exception e)
            {throw new COMException(e.GetType().FullName + "  " + e.Message);}
        }

        /// <summary>
        /// Communication and timeout failures are retried once after InicializaServer.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            // The repeat call in each retry branch casts pDataIN again and overwrites both out
            // parameters with the second call's values.
            try
            {   object[] pDataOUT2;
                int pResult = com.EjecutarSQL((object[])pDataIN, out pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;
                return pResult;
            }
            catch (FaultException e)
            {throw new COMException(e.Message);}
            catch (CommunicationException e)
            {InicializaServer();object[] pDataOUT2;int pResult = com.EjecutarSQL((object[])pDataIN, out pDataOUT2, out pStError);pDataOUT = pDataOUT2;return pResult;}
            catch (TimeoutException e)
            {InicializaServer();object[] pDataOUT2;int pResult = com.EjecutarSQL((object[])pDataIN, out pDataOUT2, out pStError);pDataOUT = pDataOUT2;return pResult;}
            catch (Exception e) {throw new COMException(e.GetType().FullName + "  " + e.Message);}
        }

        /// <summary>
        /// The arguments are kept so InicializaServer can build the same channel again. Any earlier
        /// channel is aborted before it is replaced, which releases its factory too.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA; g_valueB = valueB; 
            // Casting to IClientChannel works because WCF channels implement it, and Abort is used
            // since it does not wait or throw on a faulted channel.
            if (com != null) { ((IClientChannel)com).Abort(); }
            com = new ServiceWrapper<IKSlKitinWCF>(valueA, valueB).Channel;
        }
        #endregion

        /// <summary>
        /// Not subscribed to any channel event.
        /// </summary>
        void OnChannelFaulted(object sender, EventArgs e) { }

        /// <summary>
        /// Close throws on a faulted WCF channel, so a faulted channel is aborted instead; any
        /// other state is closed. The field is left set after disposal.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {                
                var channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted) 
                {channel.Abort();}
                else { channel.Close();}
            }
        }
    }
}
