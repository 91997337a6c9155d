// Stand-in for the app server behind IKNmZenbeliaWCF. It answers from the call's own arguments and
// the session alone: a login gate, then the echo of each operation's name and arguments.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KactusDiscovery;
using KNmZenbeliaBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IKNmZenbeliaWCF
    {
        private string user;
        private readonly List<string> providers = new List<string>();

        /// <summary>Opens the service at the address that ServiceWrapper builds from host and port.</summary>
        public static ServiceHost Open(string host, string port)
        {
            ServiceHost serviceHost = new ServiceHost(typeof(AppServerService));
            serviceHost.AddServiceEndpoint(typeof(IKNmZenbeliaWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://" + host + ":" + port + "/");
            foreach (var endpoint in serviceHost.Description.Endpoints)
                KnownTypesSerializerBehavior.Apply(endpoint.Contract);
            serviceHost.Open();
            return serviceHost;
        }

        private static string Show(object value)
        {
            object[] items = value as object[];
            return items == null ? Convert.ToString(value) : "{" + string.Join(", ", items.Select(Show)) + "}";
        }

        /// <summary>Prints the call, refuses it on a session that has not logged in, and returns the echo.</summary>
        private object[] Call(string operation, object[] args)
        {
            Console.WriteLine(operation + " user=" + user + " " + Show(args));
            if (user == null)
                throw new FaultException("Login required: call ProgramLogin first (" + operation + ")");
            return new object[] { operation }.Concat(args).ToArray();
        }

        private object[] ProviderCall(string operation, object[] args)
        {
            object[] echo = Call(operation, args);
            if (!providers.Contains((string)args[0]))
                providers.Add((string)args[0]);
            return echo;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin user=" + user + " " + Show(pDataIN));
            string login = pDataIN == null || pDataIN.Length == 0 ? "" : Convert.ToString(pDataIN[0]);
            if (login == "")
            {
                pDataOUT = null;
                pStError = "Login refused: no user given";
                return 1;
            }
            user = login;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ProviderCall("AS_ApplyUpdates", new object[] { ProviderName, Delta, MaxErrors, OwnerData });
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            object[] echo = ProviderCall("AS_GetRecords", new object[] { ProviderName, Count, Options, CommandText, Params, OwnerData });
            RecsOut = Params == null ? 0 : Params.Length;
            return echo;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return ProviderCall("AS_DataRequest", new object[] { ProviderName, Data });
        }

        /// <summary>The contract gives this operation no known types, so the names travel as one comma-separated string.</summary>
        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames", new object[0]);
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return ProviderCall("AS_GetParams", new object[] { ProviderName, OwnerData });
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return ProviderCall("AS_RowRequest", new object[] { ProviderName, Row, RequestType, OwnerData });
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = ProviderCall("AS_Execute", new object[] { ProviderName, CommandText, Params, OwnerData });
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = Call("Generic", new object[] { pDataIN });
            return 1;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor", new object[0]);
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", new object[] { pStCodProg });
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = Call("BuscarPathProgramaArreglo", new object[] { pArrPrograma, pStParams, pStTipUsua, pStCodUsua });
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", new object[] { pDataIN });
            return pDataIN == null ? 0 : pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", new object[] { pDataIN });
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = Call("EjecutarSQL", new object[] { pDataIN });
            pStError = "";
            return pDataIN == null ? 0 : pDataIN.Length;
        }

        public int InsertarRegistros(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            pDataOut = Call("InsertarRegistros", new object[] { pDataIn });
            pStError = "";
            return pDataIn == null ? 0 : pDataIn.Length;
        }

        public int ExecRemoteFunction(string FunctionName, object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            pDataOut = Call("ExecRemoteFunction", new object[] { FunctionName, pDataIn });
            pStError = "";
            return 1;
        }
    }
}
