// Stand-in for the WCF application server behind ServiceReference.IKBiAumcaWCF, which is not
// part of this project. Each session keeps its login and company; the providers' records live in
// one in-memory store shared by all sessions, so they outlive a reconnect.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KBiAumcaBD.ServiceReference;

namespace AppServer
{
    // Mono's WCF hides a FaultException's reason from the client unless exception details are
    // included in faults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKBiAumcaWCF
    {
        static readonly Dictionary<string, List<byte[]>> Store = new Dictionary<string, List<byte[]>>();
        string user;
        object company;

        public static void Main(string[] args)
        {
            var address = args.Length > 0 ? args[0] : "net.tcp://localhost:8523/KBiAumcaWCF";
            Open(address);
            Console.WriteLine("listening on " + address);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Open(string address)
        {
            var host = new ServiceHost(typeof(AppServer));
            host.AddServiceEndpoint(typeof(IKBiAumcaWCF), new NetTcpBinding(SecurityMode.None), address);
            host.Open();
            return host;
        }

        /// <summary>Logs the call and refuses it in a session with no login.</summary>
        void Serve(string call, object argument)
        {
            Console.WriteLine(call + " " + argument);
            if (user == null) throw new FaultException(call + ": no login in this session");
        }

        List<byte[]> Records(string ProviderName)
        {
            List<byte[]> records;
            return Store.TryGetValue(ProviderName, out records) ? records : new List<byte[]>();
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + pDataIN[0]);
            pDataOUT = new object[0];
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string)) { pStError = "login refused: no user"; return 1; }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user };
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Console.WriteLine("BuscarFechaServidor");
            return DateTime.Now;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Serve("Generic", pDataIN.Length);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Serve("ActualizarSalidas", pStCodProg);
            if (string.IsNullOrEmpty(pStCodProg)) throw new FaultException("ActualizarSalidas: no program code");
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Serve("BuscarPathProgramaArreglo", pStParams);
            pDataOUT = pArrPrograma.Select(p => (object)(pStParams + "/" + p)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Serve("GenerarRMT", pDataIN.Length);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Serve("AsignaEmpresa", pDataIN[0]);
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Serve("EjecutarSQL", pDataIN[0]);
            pDataOUT = new object[] { user, company, pDataIN[0] };
            pStError = "";
            return 0;
        }

        public int ManejoTransac(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Serve("ManejoTransac", pDataIn[0]);
            pDataOut = new object[] { user, company, pDataIn[0] };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Serve("AS_ApplyUpdates", ProviderName);
            var record = (byte[])Delta;
            lock (Store)
            {
                if (!Store.ContainsKey(ProviderName)) Store[ProviderName] = new List<byte[]>();
                Store[ProviderName].Add(record);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Serve("AS_GetRecords", ProviderName);
            if (CommandText == null) throw new FaultException("AS_GetRecords: no command text");
            lock (Store)
            {
                var records = Records(ProviderName);
                if (records.Count == 0) throw new FaultException("AS_GetRecords: provider " + ProviderName + " holds no records");
                var taken = Count < 0 ? records : records.Take(Count).ToList();
                RecsOut = taken.Count;
                return taken.SelectMany(r => r).ToArray();
            }
        }

        public object AS_GetProviderNames()
        {
            Serve("AS_GetProviderNames", "");
            lock (Store) return string.Join(";", Store.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Serve("AS_GetParams", ProviderName);
            lock (Store) return ProviderName + ":" + Records(ProviderName).Count;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Serve("AS_DataRequest", ProviderName);
            return ProviderName + ":" + Data.Length + ":" + string.Join(",", Data);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Serve("AS_RowRequest", ProviderName);
            lock (Store) return Records(ProviderName).ElementAtOrDefault(RequestType) ?? Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Serve("AS_Execute", CommandText);
            Params = ProviderName + ":" + CommandText;
        }
    }
}
