// Stand-in: a plain replacement of the Kactus application server, which can't be had here. It has no
// database: every answer is computed from the call's arguments and the session, and each call is
// printed and recorded in Llamadas.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KAcPamafBD.ServiceReference;

namespace KAcPamafServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKAcPamaf : IKAcPamafWCF
    {
        public static readonly List<string> Llamadas = new List<string>();

        private string usuario, empresa = "";

        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorKAcPamaf));
            host.AddServiceEndpoint(typeof(IKAcPamafWCF), new NetTcpBinding(SecurityMode.Transport),
                "net.tcp://localhost:" + puerto + "/KAcPamafWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            using (ServiceHost host = Abrir(int.Parse(args[0])))
            {
                Console.WriteLine("KAcPamafServer (stand-in) escuchando en " + host.Description.Endpoints[0].Address);
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }

        private void Registrar(string nombre, params object[] argumentos)
        {
            string llamada = nombre + "(" + string.Join(", ", argumentos.Select(Texto)) + ")";
            Console.WriteLine(llamada);
            lock (Llamadas)
            {
                Llamadas.Add(llamada);
            }
            if (usuario == null && nombre != "ProgramLogin")
                throw new FaultException("La sesión no ha iniciado sesión: llame primero a ProgramLogin");
        }

        private static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            return arreglo == null ? (valor == null ? "null" : valor.ToString()) : "[" + string.Join(", ", arreglo.Select(Texto)) + "]";
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("ProgramLogin", pDataIN);
            pDataOUT = new object[0];
            if (pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Usuario vacío: ingrese el usuario";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario, DateTime.Now };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = Delta == null ? 0 : 1;
            OwnerData = ProviderName;
            return Delta;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            return ProviderName + ": " + CommandText;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest", ProviderName, Data);
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            return "dsp" + usuario;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams", ProviderName, OwnerData);
            return ProviderName + ".Params";
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Params = CommandText;
            OwnerData = ProviderName;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(@"C:\Kactus\" + p + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", pDataIN);
            empresa = pDataIN[0].ToString();
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL", pDataIN);
            pDataOUT = new object[] { empresa, pDataIN[0] };
            pStError = string.IsNullOrEmpty(pDataIN[0] as string) ? "Sentencia SQL vacía" : "";
            return pStError.Length == 0 ? 0 : 1;
        }

        public int GenerarReporte(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Registrar("GenerarReporte", pDataIn);
            pDataOut = new object[] { "Reporte " + pDataIn[0] + " de la empresa " + empresa };
            pStError = "";
            return 0;
        }
    }
}
