/*
 * Exposes a COM class that forwards Midas.IAppServer dataset calls and the IKNmCacti business
 * calls to a WCF service channel held in com. Most failures it catches are turned into a
 * COMException. Set_Appserver builds that channel and must run before any other call. ProgramLogin
 * records its input so InicializaServer can rebuild the channel and replay the login after a
 * transport failure. Recovery differs by method: some resend once after rebuilding, some only
 * report the error, and ProgramLogin returns 0 with the error text. Dispose closes or aborts
 * whichever channel is current.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using System.ServiceModel;

namespace KNmCactiBD
{
    [ComVisible(true)]
    [Guid("05849C41-669B-4105-BA76-C8B0CE92259D")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmCactiBD.KNmCacti")]
    public class KNmCacti:IKNmCacti, Midas.IAppServer, IDisposable {

        /// <summary>
        /// Current service channel. It is null until Set_Appserver runs, and each later
        /// Set_Appserver replaces it. Inside the try blocks, a call made before then surfaces as a
        /// COMException naming NullReferenceException.
        /// </summary>
        KNmCactiBD.ServiceReference.IKNmCactiWCF com;

        // objeto al cual se envian y se resiben valores para dejar conexion alternativa
        object g_data_in = null;
        /// <summary>
        /// Receives the outputs of the login that InicializaServer replays. Only the error text is
        /// read, to build the COMException when that replay returns 1.
        /// </summary>
        object g_data_out = null;
        string g_Txterror = null;
        // Aqui se almacenan los valores que se envian al WCF para levantarlo y llamar los metodos
        string g_valueA = null;
        string g_valueB = null;
        /// <summary>
        /// Text sent to the client for timeouts and, in several methods, for transport failures. It
        /// follows the exception type name directly in the Midas methods and in Generic, as in
        /// "System.TimeoutException" + Message. Elsewhere it follows two spaces.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// FaultException is caught before CommunicationException because it derives from it. A
        /// service-side fault is therefore reported without reconnecting, while a transport failure
        /// rebuilds the channel and resends the delta once. The resend runs inside a catch block,
        /// so if it fails as well, its exception leaves unwrapped rather than as a COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData) {
            object dtobj;
            object dtobj2;
            try {
                dtobj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // Null becomes DBNull, so the COM client receives a null variant instead of an
                // empty one.
                if (dtobj == null) {
                    return System.DBNull.Value;
                }
                return dtobj;
            } catch (FaultException Ex) {
                throw new COMException(Ex.Message);
            } catch(System.ServiceModel.CommunicationException) {
                InicializaServer();
                dtobj2 = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (dtobj2 == null) {
                    return System.DBNull.Value;
                }
                return dtobj2;
            } catch(System.TimeoutException Ex) {
                // The server may have applied the delta before the reply timed out, so it is not
                // sent again: the channel is rebuilt and the client is told.
                InicializaServer();
                throw new COMException(Ex.GetType().FullName + Message);
            } catch (System.Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData) {

            object dtobj;
            object dtobj2;
            object dtobj3;
            object[] objArray;
            // The service receives an empty string in place of a missing command text.
            if (CommandText == null) {
                CommandText = "";
            }
            // Params always reaches the service as an object array. DBNull becomes [""], a single
            // value such as 7 becomes [7], and an existing object[] is sent as is.
            if (Params is DBNull) {
                Params = "";
            }
            if (Params is object[] && Params is DBNull == false) {
                objArray = (object[])Params;
            } else {
                objArray = new object[1];
                objArray[0] = Params;
            }

            try {
                dtobj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objArray, ref OwnerData);
                // The ref Params returned to COM is reset to an empty string, so any array the
                // service wrote back does not reach the caller.
                Params = "";
                return dtobj;
            } catch (FaultException Ex) {
                throw new COMException(Ex.Message);
            } catch (System.ServiceModel.CommunicationException) {
                InicializaServer();
                dtobj2 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objArray, ref OwnerData);
                Params = "";
                return dtobj2;
            } catch (System.TimeoutException) {
                // Unlike AS_ApplyUpdates, this read is also sent once more after a timeout, on the
                // rebuilt channel.
                InicializaServer();
                dtobj3 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objArray, ref OwnerData);
                Params = "";
                return dtobj3;
            } catch (System.Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data) {
            object[] objArray;
            // Any Data other than DBNull must be an object array. The cast runs before the try, so
            // any other value surfaces as InvalidCastException rather than as a COMException.
            // DBNull is sent as [""].
            if (Data is DBNull == false) {
                objArray = (object[])Data;
            } else {
                objArray = new object[1];
                objArray[0] = "";
            }
            try {
                return com.AS_DataRequest(ProviderName, objArray);
            } catch(FaultException Ex) {
                throw new COMException(Ex.Message);
            } catch(System.ServiceModel.CommunicationException) {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, objArray);
            } catch(System.TimeoutException Ex) {
                // A timeout is reported without rebuilding the channel, so the next call reuses
                // the same channel.
                throw new COMException(Ex.GetType().FullName + Message);
            } catch (System.Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same recovery as AS_DataRequest: one resend after a transport failure, none after a
        /// timeout.
        /// </summary>
        public object AS_GetProviderNames() {
            try {
                return com.AS_GetProviderNames();
            } catch (FaultException Ex) {
                throw new COMException(Ex.Message);
            } catch (System.ServiceModel.CommunicationException) {
                InicializaServer();
                return com.AS_GetProviderNames();
            } catch (System.TimeoutException Ex) {
                throw new COMException(Ex.GetType().FullName + Message);
            } catch (System.Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData is passed by reference in both directions, so whatever the service writes into
        /// it reaches the COM client, on the resend as well.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData) {
            try {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            } catch(FaultException Ex) {
                throw new COMException(Ex.Message);
            } catch(System.ServiceModel.CommunicationException) {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            } catch(System.TimeoutException Ex) {
                throw new COMException(Ex.GetType().FullName + Message);
            } catch (System.Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is passed to the service unchanged, with no DBNull or array normalisation, unlike
        /// AS_GetRecords and AS_DataRequest.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) {
            try {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            } catch (FaultException Ex) {
                throw new COMException(Ex.Message);
            } catch (System.ServiceModel.CommunicationException) {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            } catch (System.TimeoutException Ex) {
                throw new COMException(Ex.GetType().FullName + Message);
            } catch (System.Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The only Midas call with no reconnect. A transport failure is reported with its own
        /// message, and the channel is left as it was.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData) {
            try {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            } catch (FaultException Ex) {
                throw new COMException(Ex.Message);
            } catch (System.ServiceModel.CommunicationException Ex) {
                throw new COMException(Ex.Message);
            } catch (System.TimeoutException Ex) {
                throw new COMException(Ex.GetType().FullName + Message);
            } catch (System.Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        // esta funcioin seria como el login y normalizer de instancia, setea las closes del appserver
        // recordar siempre (si no aparece true)las referencias de KactusDiscovery y el .NET 4.5
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError) {
            try {
                // The input is stored before the cast, because InicializaServer replays it after a
                // transport failure.
                g_data_in = p_data_in;
                object[] arrProgramLogin = (object[])p_data_in;
                object[] arrOut = null;
                int retorno = com.ProgramLogin(arrProgramLogin, out arrOut, out p_txtError);
                p_data_out = arrOut;
                return retorno;
            } catch (FaultException Ex) {
               throw new COMException(Ex.Message);
            } catch (System.ServiceModel.CommunicationException Ex) {
                // Transport and timeout failures come back as values rather than exceptions: a
                // return of 0, a boxed 0 as the data and the exception text as the error.
                p_data_out = 0;
                p_txtError = Ex.Message;
                return 0;
            } catch (System.TimeoutException Ex) {
                p_data_out = 0;
                p_txtError = Ex.Message;
                return 0; 
            } catch (System.Exception ex) {
                throw new COMException(ex.Message);
            }
        }
       
        public int Generic(object pDataIN, out object pDataOUT) {
            object[] pIN;
            // DBNull input is sent as [""], as in AS_DataRequest. Any other value must be an
            // object array, and the cast sits outside the try.
            if (pDataIN is DBNull) {
                pIN = new object[1];
                pIN[0] = "";
            } else {
                pIN = (object[])pDataIN;
            }
            try {
                object[] arrOut;
                int retorno = com.Generic(pIN, out arrOut);
                pDataOUT = arrOut;
                return retorno;
            } catch (FaultException ex) {
                throw new COMException(ex.Message);
            } catch (System.ServiceModel.CommunicationException Ex) {
                // No reconnect here. A transport failure is reported with the inactivity text, the
                // same way as a timeout.
                throw new COMException(Ex.GetType().FullName + Message);
            } catch (System.TimeoutException Ex) {
                throw new COMException(Ex.GetType().FullName + Message);
            } catch (System.Exception ex) {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The service's DateTime is returned as received. Each failure becomes a COMException, and
        /// transport and timeout failures carry the inactivity text after two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor() {
            try {
                return com.BuscarFechaServidor();
            } catch (FaultException Ex) {
                throw new COMException(Ex.Message);
            } catch (System.ServiceModel.CommunicationException Ex) {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            } catch (System.TimeoutException Ex) {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            } catch (System.Exception ex) {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// No resend on any failure. Only a FaultException keeps the service's own message alone,
        /// without a type name in front.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg) {
            try {
                com.ActualizarSalidas(pStCodProg);
            } catch (FaultException Ex) {
                throw new COMException(Ex.Message);
            } catch (System.ServiceModel.CommunicationException Ex) {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            } catch (System.TimeoutException Ex) {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            } catch (System.Exception ex) {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT) {
            try {
                // The cast sits inside the try, so a value that is not an object array is reported
                // as a COMException naming InvalidCastException.
                object[] par = (object[])pArrPrograma;
                object[] arrOut;
                com.BuscarPathProgramaArreglo(par, pStParams, pStTipUsua, pStCodUsua, out arrOut);
                pDataOUT = arrOut;
            } catch (FaultException Ex) {
                throw new COMException(Ex.Message);
            } catch (System.ServiceModel.CommunicationException Ex) {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            } catch (System.TimeoutException Ex) {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            } catch (System.Exception ex) {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN) {
            try {
                // As in BuscarPathProgramaArreglo, a bad cast is reported as a COMException, and
                // the service's integer result is passed straight back.
                object[] pIN = (object[])pDataIN;
                return com.GenerarRMT(pIN);
            } catch (FaultException Ex) {
                throw new COMException(Ex.Message);
            } catch (System.ServiceModel.CommunicationException Ex) {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            } catch (System.TimeoutException Ex) {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            } catch (System.Exception ex) {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);

            }
        }

        public void AsignaEmpresa(object pDataIN) {
            try {
                // The array is sent and nothing is returned. Every failure, including a bad cast,
                // is reported and never retried.
                object[] pIN = (object[])pDataIN;
                com.AsignaEmpresa(pIN);
            } catch (FaultException Ex) {
                throw new COMException(Ex.Message);
            } catch (System.ServiceModel.CommunicationException Ex) {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            } catch (System.TimeoutException Ex) {
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            } catch (System.Exception ex) {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError) {
            object[] pIN, arrOut;
            int retorno;

            object[] pIN2, arrOut2;
            int retorno2;

            try {
                pIN = (object[])pDataIN;
                retorno = com.EjecutarSQL(pIN, out arrOut, out pStError);
                pDataOUT = arrOut;
                return retorno;
            } catch (FaultException Ex) {
                throw new COMException(Ex.Message);
            } catch (System.ServiceModel.CommunicationException) {
                // A transport failure rebuilds the channel and runs the statement once more with
                // the same input and cast. That second attempt sits inside the catch, so its own
                // failure is not wrapped.
                InicializaServer();
                pIN2 = (object[])pDataIN;
                retorno2 = com.EjecutarSQL(pIN2, out arrOut2, out pStError);
                pDataOUT = arrOut2;
                return retorno2;
            } catch (System.TimeoutException Ex) {
                // As in AS_ApplyUpdates, a statement the server may already have run is not sent
                // again after a timeout.
                InicializaServer();
                throw new COMException(Ex.GetType().FullName + "  " + Message);
            } catch (System.Exception ex) {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Creates no channel, so each instance becomes usable only after Set_Appserver.
        /// </summary>
        public KNmCacti() {

        }

        /// <summary>
        /// Runs only from catch blocks. Set_Appserver has to come first, because ProgramLogin
        /// replays on the channel it has just created. If ProgramLogin has never run, the replay
        /// sends a null input.
        /// </summary>
        private void InicializaServer() {
            Set_Appserver(g_valueA, g_valueB);
            // Only a return of 1 counts as a failed login. A connection or timeout failure during
            // the replay returns 0 from ProgramLogin, so the caller goes on anyway, to its single
            // retry where it has one.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1) {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string valueA, string valueB) {
            g_valueA = valueA;
            g_valueB = valueB;
            // Every call aborts the previous channel and replaces it. The values are kept so
            // InicializaServer can rebuild it later.
            if (com != null) {
                ((IClientChannel)com).Abort();
            }
            com = new ServiceWrapper<KNmCactiBD.ServiceReference.IKNmCactiWCF>(valueA,valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e) {
        }

        /// <summary>
        /// A faulted channel is aborted, because Close on a faulted WCF channel throws. A channel
        /// in any other state is closed normally.
        /// </summary>
        public void Dispose() {
            if (this.com != null) {
                if (((IClientChannel)com).State == CommunicationState.Faulted) {
                    ((IClientChannel)com).Abort();
                } else {
                    ((IClientChannel)com).Close();
                }
            }
        }

    }
}
