// Stand-in for the application server's service: answers are computed from what each call
// sends; it runs no SQL and keeps its state per client session.
using KGnWayudBD.ServiceReference;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KGnWayudService : IKGnWayudWCF
    {
        string user;
        string company = "";
        readonly List<string> providers = new List<string>();

        /// <summary>
        /// Prints the call and faults when the session has no successful login.
        /// </summary>
        void Call(string operation, params object[] inputs)
        {
            Console.WriteLine(operation + "(" + Join(inputs) + ") user=" + user);
            if (user == null)
            {
                throw new FaultException("Sesion sin login: ingrese nuevamente");
            }
        }

        static string Join(object[] items)
        {
            return items == null ? "" : string.Join(",", items.Select(i => i is object[] ? "[" + Join((object[])i) + "]" : Convert.ToString(i ?? "null")));
        }

        string Provider(string operation, string ProviderName, params object[] inputs)
        {
            Call(operation, new object[] { ProviderName }.Concat(inputs).ToArray());
            if (!providers.Contains(ProviderName))
            {
                providers.Add(ProviderName);
            }
            return operation + "(" + ProviderName + "," + Join(inputs) + ")";
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Provider("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecsOut = Params.Length;
            return Provider("AS_GetRecords", ProviderName, CommandText, Count, Join(Params));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Provider("AS_DataRequest", ProviderName, Data.Length, Join(Data));
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Provider("AS_GetParams", ProviderName);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Provider("AS_RowRequest", ProviderName, RequestType, Row);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Provider("AS_Execute", ProviderName, CommandText);
            if (string.IsNullOrEmpty(CommandText))
            {
                throw new FaultException("AS_Execute: CommandText vacio");
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin(" + pDataIN[0] + ")");
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])) || string.IsNullOrEmpty(Convert.ToString(pDataIN[1])))
            {
                pStError = "Login rechazado: usuario o clave vacios";
                return 1;
            }
            user = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { user };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", pDataIN);
            pDataOUT = new object[] { user, company }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
            if (string.IsNullOrEmpty(pStCodProg))
            {
                throw new FaultException("ActualizarSalidas: codigo de programa vacio");
            }
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN);
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", pDataIN);
            string statement = Convert.ToString(pDataIN[0]);
            pDataOUT = null;
            pStError = "";
            if (statement == "")
            {
                pStError = "EjecutarSQL: sentencia vacia";
                return 1;
            }
            pDataOUT = new object[] { user, company, statement };
            return 0;
        }
    }
}
