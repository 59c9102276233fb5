// Stand-in for the application server, which can't be had: a console program that hosts
// IKNmCactiWCF on net.tcp at localhost and the port on its command line, one service instance a
// session. It is no rebuilt server: each operation answers from what it received and from its
// session, and one line is printed for each call that arrives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KactusDiscovery;
using KNmCactiBD.ServiceReference;

namespace AppServer
{
    // Mono's host sends a fault's own message only where exception details are included.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKNmCactiWCF
    {
        string user;
        object[] company;
        readonly List<string> providers = new List<string>();

        static void Main(string[] args) {
            Open(int.Parse(args[0]));
            Console.WriteLine("Application server stand-in listening on " + ServiceWrapper.Address("localhost", args[0]));
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Open(int port) {
            ServiceHost host = new ServiceHost(typeof(AppServer));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKNmCactiWCF), ServiceWrapper.Binding(), ServiceWrapper.Address("localhost", port.ToString()));
            ServiceWrapper.PassKnownTypes(endpoint);
            host.Open();
            return host;
        }

        void Print(string call, params object[] input) {
            Console.WriteLine("[" + user + "@" + Show(company) + "] " + call + "(" + string.Join(", ", input.Select(Show)) + ")");
        }

        static string Show(object value) {
            object[] array = value as object[];
            return array == null ? Convert.ToString(value) : "{" + string.Join(", ", array.Select(Show)) + "}";
        }

        void Provider(string call, string providerName, params object[] input) {
            Print(call, new object[] { providerName }.Concat(input).ToArray());
            if (string.IsNullOrEmpty(providerName)) {
                throw new FaultException(call + ": no provider name was given");
            }
            if (!providers.Contains(providerName)) {
                providers.Add(providerName);
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData) {
            Provider("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData) {
            Provider("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            if (CommandText == null) {
                throw new FaultException("AS_GetRecords: no command text was given");
            }
            RecsOut = Params.Length;
            return Params;
        }

        public object AS_DataRequest(string ProviderName, object[] Data) {
            Provider("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        // The contract passes no known types here: a string serializes as it stands.
        public object AS_GetProviderNames() {
            Print("AS_GetProviderNames");
            return string.Join(";", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData) {
            Provider("AS_GetParams", ProviderName, OwnerData);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) {
            Provider("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData) {
            Provider("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError) {
            user = Convert.ToString(pDataIN[0]);
            Print("ProgramLogin", pDataIN);
            if (user == "") {
                pDataOUT = new object[0];
                pStError = "ProgramLogin: no user was given";
                return 1;
            }
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT) {
            Print("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor() {
            Print("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg) {
            Print("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT) {
            Print("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN) {
            Print("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN) {
            company = pDataIN;
            Print("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError) {
            Print("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
