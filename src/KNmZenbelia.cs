using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmZenbeliaBD.ServiceReference;
using KactusDiscovery;

namespace KNmZenbeliaBD
{
    /// <summary>
    /// COM class exposing the IAppServer calls and the facade operations. Each call forwards to the
    /// WCF channel and turns .NET exceptions into COMException so the COM client receives an error
    /// result.
    /// </summary>
    [Guid("7CBF0304-3584-41CE-BD11-7F6551C6D991"), ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual),
ProgId("KNmZenbeliaBD.KNmZenbelia")]
    public class KNmZenbelia : IServiceComFacade, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Replaced on every Set_Appserver call, including each reconnect. The old channel is
        /// aborted there, and the last one is released by Dispose.
        /// </summary>
        private IKNmZenbeliaWCF com ;
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        // Variables Globales para la Inicializacion del Appserver 
        private object g_data_in; //V2:568
        private object g_data_out; //V2:568
        private string g_Txterror; //V2:568
        private string g_host; //V2:568
        private string g_port; //V2:568

        /**
         * @summary : Esta función permite volver a inicializar el appserver con los valores que estaban almacenados en las variables globales
         *           Creado : 10/09/2020
         */
        private void InicializaServer()
        {
            // Reconnect with the endpoint values saved by the last Set_Appserver call, then log in
            // again with the data saved by the last ProgramLogin. If either was never called, the
            // stored values are null and the reconnect runs with nulls.
            this.Set_Appserver(g_host, g_port);
            // A login result of 1 is treated as failure and raised to the COM caller, so the retry
            // that follows never runs against an unauthenticated channel. The output and error
            // from this call overwrite the stored login results.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        #region IServiceComFacade Members

        /**
        * @summary : Función que actualiza registros
        * @param : string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData
        * @Created : 05/07/2012
        * @Return : object AS_ApplyUpdates
        */
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object Return;
                Return = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull, so the COM client receives an empty variant
                // rather than a null reference.
                if (Return == null)
                    return DBNull.Value;
                else
                    return Return;

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);

            }
            catch (CommunicationException ex)
            {
                // A dropped channel is rebuilt and the update is sent once more. This second call
                // has no handler of its own, so a second failure goes to the COM caller as a raw
                // .NET exception. If the first attempt reached the server before the drop, the
                // same delta may be applied twice.
                InicializaServer();

                object Return;
                Return = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (Return == null)
                    return DBNull.Value;
                else
                    return Return;
            }
            catch (TimeoutException ex)
            {
                // A timeout rebuilds the channel but does not send the delta again, because the
                // server may already have applied it.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /**
        * @summary : Función que solicita datos
        * @param : string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData
        * @Created : 05/07/2012
        * @Return : object AS_GetRecords
        */
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command text is replaced with an empty string before it is sent.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A DBNull parameter becomes an empty string, which is then wrapped below as a
            // one-element array. For example, DBNull is sent as { "" }, and a single value 5 is
            // sent as { 5 }.
            if(Params is DBNull)
            {
                Params = "";
            }
            object[] objparams;
            // The DBNull test always passes here, because DBNull has already been replaced above.
            if ((Params is object[]) && !(Params is DBNull))
            {
                objparams = (object[])Params;
            }
            else
            {
                objparams = new object[1] { Params };
            }

            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objparams, ref OwnerData);
                // The caller's Params is reset to an empty string after the call. Any values the
                // service wrote back into objparams are not returned to the caller.
                Params = "";
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                // The retry reuses objparams as the first call left it, because it was passed by
                // ref.
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objparams, ref OwnerData);
                Params = "";
                return result;
            }
            catch(TimeoutException ex)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objparams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /**
        * @summary : Función que solicita datos y envía un arreglo de arreglo de objetos
        * @param : string ProviderName, object Data
        * @Created : 05/07/2012
        * @Return : object AS_DataRequest
        */
        public object AS_DataRequest(string ProviderName, object Data)
        {
            // Make the method call to the SAO.
            object[] xArray;
            // Any value other than DBNull must be an object[]. Anything else fails the cast before
            // the try block, so it is not turned into a COMException. DBNull is sent as { "" }.
            if (!(Data is DBNull))
            {
                xArray = (object[])Data;
            }
            else 
            {
                xArray = new object[1] { "" };
            }
            try
            {
                return com.AS_DataRequest(ProviderName, xArray);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);

            }
            catch (CommunicationException ex)
            {
                InicializaServer();

                return com.AS_DataRequest(ProviderName, xArray);
            }
            catch (TimeoutException ex)
            {
                // Timeouts are not retried here. The caller gets the exception type followed by
                // the fixed inactivity message, not the original message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
     }

        /**
        * @summary : Función que solicita nombres de provider
        * @param : none
        * @Created : 05/07/2012
        * @Return : object AS_GetProviderNames
        */
        public object AS_GetProviderNames()
        {
            // Make the method call to the SAO.
            try
            {
                    return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);

            }
            catch (CommunicationException ex)
            {
                // Reading the provider names has no side effects, so a reconnect and a single
                // retry are safe.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }


        /**
        * @summary : Función que solicita parámetros
        * @param : string ProviderName, ref object OwnerData
        * @Created : 05/07/2012
        * @Return : object AS_GetParams
        */
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            // Make the method call to the SAO.
            try
            {
                    return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);

            }
            catch (CommunicationException ex)
            {
                // After a dropped channel, the retry reuses OwnerData in whatever state the first
                // call left it.
                InicializaServer();

                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /**
        * @summary : Función que solicita Registro
        * @param : string Providername, object Row, int RequestType, ref object OwnerData
        * @Created : 05/07/2012
        * @Return : object AS_RowRequest
        */
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            // Make the method call to the SAO.
            try
            {
                    return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);

            }
            catch (CommunicationException ex)
            {
                // After a dropped channel, the row request is sent once more with the same Row and
                // RequestType.
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /**
        * @summary : Función que ejecuta comandos de SQL
        * @param : string ProviderName, string CommandText, ref object Params, ref object OwnerData
        * @Created : 05/07/2012
        * @Return : none
        */
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            // Make the method call to the SAO.
            try
            {
                    com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);

            }
            catch (CommunicationException ex)
            {
                // SQL execution is never retried after a dropped channel, unlike record updates
                // and EjecutarSQL. The error is passed straight to the caller.
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /**
     * @summary : Inicialización del userdata del appserver 
     * @Created : 21/07/1014
     * @Return : Int Trae 0 si se loggeo bien y 1 si fue error
     */
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Inicializacion de las variables globales 
                g_data_in = p_data_in; //V2:568 
                // The login data must be an object[]. Anything else fails the cast and reaches the
                // general catch, which raises a COMException without setting the out values.
                object[] arreglo = (object[])p_data_in;

                object[] objoutdata;
                int resultado = com.ProgramLogin(arreglo, out objoutdata, out p_txtError);
                p_data_out = objoutdata;
                return resultado;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Unlike the other calls, a dropped or timed-out login is not raised. It returns 1
                // with the error text, so InicializaServer raises it like a refused login.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }




        /**
 * @summary : Inicialización del Generic del appserver 
 * @param : En este caso traemos el datalogic vacio
 * @param : El parametro pDataOUT es un object[] el que contiene el datalogic del uim
 * @Created : 28/06/2017
 * @Return : Entero 1 si la consulta fue exitosa y 0 si fue fallida
 */
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pData;
            // DBNull is sent as { "" }. Any other value must be an object[], and the cast happens
            // outside the try block.
            if (pDataIN is DBNull)
            {
                pData = new object[1] { "" };
            }
            else
            {
                pData = (object[])pDataIN;
            }
            try
            {
                object[] pdataout;
                int answer = com.Generic(pData, out pdataout);
                pDataOUT = pdataout;
                return answer;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);

            
            }
            catch (CommunicationException ex)
            {
                // Neither a dropped channel nor a timeout is retried for Generic. The caller sees
                // the exception type followed by the inactivity message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /**
        * @summary : Función que busca la fecha del servidor
        * @param : none
        * @Created : 08/08/2008
        * @Return : DateTime con la fecha del servidor.
        */
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);

            
            }
            catch (CommunicationException ex)
            {
                // Here and in the methods below, the exception type and the message are separated
                // by two spaces.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        /**
        * @summary : Función que Actualiza las Salidas
        * @param : string pStCodProg
        * @Created : 08/08/2008
        * @Return : void
        */
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);

            
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }


        /**
        * @summary : Función que busca el path de un Programa en un arreglo
        * @param : object pArrPrograma, string pStParams
        * @Created : 12/09/2008
        * @Return : object[], con el path del Programa -> Datalogic
        */
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            object[] pDatalogic, pData;
            try
            {
                // The cast is inside the try block, so a value that is not an object[] comes back
                // as a COMException carrying the InvalidCastException type name.
                pDatalogic = (object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(pDatalogic, pStParams, pStTipUsua, pStCodUsua, out pData);
                pDataOUT = pData;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);

            
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        /**
        * @summary : Función que Genera Rut de Máquina (single-connection)
        * @param : 	object pDataIN
        * @Created : 19/09/2008
        * @Return : Int
        */
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);

            
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        /**
     * @summary : Función que obtiene a la empresa del aplicador
     * @param : object pDataIN
     * @Created : 03/10/2012
     * @Return : void
     */
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);

             
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        /**
        * @summary : Función que Ejecuta SQL
        * @param : 	object pDataIN, Out object pDataOUT, out string pStError
        * @Created : 18/12/2012
        * @Return : Integer
        */
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            int retorno;
            object[] objData;
            try
            {
                object[] pDatalogic;

                pDatalogic = (object[])pDataIN;
                retorno = com.EjecutarSQL(pDatalogic, out objData, out pStError);
                pDataOUT = objData;
                return retorno;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                // The retry casts pDataIN again and sends the same data. The server may run the
                // statement twice if the first attempt reached it.
                retorno = com.EjecutarSQL((object[])pDataIN, out objData, out pStError);
                pDataOUT = objData;
                return retorno;
            }
            catch (TimeoutException ex)
            {
                // A timeout rebuilds the channel but does not run the statement again, because the
                // server may already have run it.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        /**
        * @summary : Función que Recibe un objetcArray y Lo inserta en la Tabla
        * @summary : Para poder usar esta función se debe tener un VERTABLA que pueda ser insertado directamente, 
        * @summary : este método ignorará las columnas además le pondrá valores por defecto a las columnas NOT NULL que vengan sin valor.
        * @param : 	object pDataIn -> {1, Objeto, por VerTabla}
        * @Created : 12/07/2008
        * @Return : integer
        */
        public int InsertarRegistros(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] pData;
                object[] pDatalogic;


                pDatalogic = (object[])pDataIn;
                int retorno = com.InsertarRegistros(pDatalogic, out pData, out pStError);

                pDataOut = pData;

                return retorno;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);

            
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        /**
        * @summary : Función que Recibe, Ejecuta una function y retorna 1 o 0 si ocurrió un error
        * @param : 	
        * @FunctionName : Esto es el nombre de la función
        * @pDataIn : Esto es un object[] -> {Parámetro 1, Parámetro 2, etc}
        * @pDataOut : Esto es el resultado de la función
        * @pStError : Esto es el error que tiró la cache o la BBDD
        * @Created : 19/05/2019
        * @Return : integer
        */
        public int ExecRemoteFunction(string FunctionName, object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] pData;
                object[] pDatalogic;


                pDatalogic = (object[])pDataIn;
                int retorno = com.ExecRemoteFunction(FunctionName, pDatalogic, out pData, out pStError);

                pDataOut = pData;

                return retorno;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #endregion ***********************  SAO  ***********************

        #region "Cosas varias"

        public void Set_Appserver(string valueA, string valueB)
        {
            g_host = valueA; //V2:568
            g_port = valueB; //V2:568

            if (this.com != null)
                ((IClientChannel)this.com).Abort();
            // The channel comes from the wrapper's Channel property. Every other call in this
            // class needs this method to have run first, otherwise com is null.
            this.com = new ServiceWrapper<IKNmZenbeliaWCF>(valueA, valueB).Channel;
        }
        #endregion "Cosas varias"


        private void OnChannelFaulted(object sender, EventArgs e)
        {
            // Empty handler. Nothing in this class subscribes it to a channel event.
            ;
        }
        public void Dispose()
        {
            // A faulted channel must be aborted, because calling Close on a faulted channel
            // throws. A channel in any other state is closed normally. The cast works only if the
            // channel object also implements IClientChannel.
            if (this.com != null)
            {
                if (((IClientChannel)this.com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)this.com).Abort();
                }
                else
                {
                    ((IClientChannel)this.com).Close();
                }
            }
        }
    }

    /// <summary>
    /// Extra operations exposed to COM next to IAppServer. Set_Appserver must be called first, and
    /// ProgramLogin should follow before the other calls.
    /// </summary>
    [ComVisible(true), Guid("16D7DD89-437A-495B-8264-3EBBC196D0FC")]
    public interface IServiceComFacade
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
        int InsertarRegistros(object pDataIn, out object pDataOut, out string pStError);
        int ExecRemoteFunction(string FunctionName, object pDataIn, out object pDataOut, out string pStError);
    }
}
