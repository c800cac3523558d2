// Stand-in for the application server of the IKSlKitinWCF contract, which can't be had here.
// It serves the contract over net.tcp with plain behaviour: every result is computed from the
// input, the data of the IAppServer side is kept in memory and SQL runs on an in-memory SQLite
// database.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Mono.Data.Sqlite;
using KSlKitinBD.ServiceReference;

namespace KSlKitinServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KSlKitinServer : IKSlKitinWCF
    {
        class Proveedor { public object Datos; public object Params; }

        // Shared by every session, and kept while the host is closed and opened again.
        static readonly Dictionary<string, Proveedor> Proveedores = new Dictionary<string, Proveedor>();
        static readonly SqliteConnection BaseDatos = new SqliteConnection("Data Source=:memory:");

        string Usuario;
        object Empresa;

        /// <summary>
        /// Opens the host at net.tcp://127.0.0.1:<port>/IKSlKitinWCF; closing the host it returns
        /// stops it.
        /// </summary>
        public static ServiceHost IniciarServidor(string pStPuerto)
        {
            var host = new ServiceHost(typeof(KSlKitinServer));
            host.AddServiceEndpoint(typeof(IKSlKitinWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + pStPuerto + "/IKSlKitinWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            var host = IniciarServidor(args.Length > 0 ? args[0] : "8090");
            Console.WriteLine("Servidor de aplicaciones escuchando en " + host.Description.Endpoints[0].Address + ". Enter para terminar.");
            Console.ReadLine();
            host.Close();
        }

        void ValidaSesion()
        {
            if (Usuario == null) { throw new FaultException("La sesión no ha sido iniciada, por favor ingrese nuevamente"); }
        }

        Proveedor BuscaProveedor(string ProviderName, bool pCrear)
        {
            Proveedor oProveedor;
            if (!Proveedores.TryGetValue(ProviderName, out oProveedor))
            {
                if (!pCrear) { throw new FaultException("Proveedor desconocido: " + ProviderName); }
                oProveedor = new Proveedor();
                Proveedores[ProviderName] = oProveedor;
            }
            return oProveedor;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ValidaSesion();
            lock (Proveedores) { BuscaProveedor(ProviderName, true).Datos = Delta; }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            ValidaSesion();
            lock (Proveedores) { RecsOut = 1; return BuscaProveedor(ProviderName, false).Datos; }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ValidaSesion();
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            ValidaSesion();
            lock (Proveedores) { return string.Join(",", Proveedores.Keys); }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            ValidaSesion();
            lock (Proveedores) { return BuscaProveedor(ProviderName, false).Params; }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            ValidaSesion();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ValidaSesion();
            lock (Proveedores) { BuscaProveedor(ProviderName, true).Params = Params; }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string pStUsuario = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            string pStClave = pDataIN.Length > 1 ? Convert.ToString(pDataIN[1]) : "";
            if (pStUsuario == "" || pStClave == "")
            {
                pDataOUT = new object[0]; pStError = "Usuario o contraseña no válidos";
                return 1;
            }
            Usuario = pStUsuario;
            pDataOUT = new object[] { Usuario }; pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ValidaSesion();
            var oSalida = new List<object> { Usuario, Empresa };
            oSalida.AddRange(pDataIN);
            pDataOUT = oSalida.ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            ValidaSesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ValidaSesion();
            Console.WriteLine("Salida del programa " + pStCodProg + " por el usuario " + Usuario);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ValidaSesion();
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++) { pDataOUT[i] = System.IO.Path.Combine(pStParams, pArrPrograma[i] + ".exe"); }
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ValidaSesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ValidaSesion();
            Empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ValidaSesion();
            var oValores = new List<object>();
            pDataOUT = new object[0]; pStError = "";
            lock (BaseDatos)
            {
                if (BaseDatos.State != System.Data.ConnectionState.Open) { BaseDatos.Open(); }
                try
                {
                    using (var oComando = new SqliteCommand(Convert.ToString(pDataIN[0]), BaseDatos))
                    using (var oLector = oComando.ExecuteReader())
                    {
                        while (oLector.Read())
                        {
                            // DBNull can't travel in the reply: a NULL column goes back as null.
                            for (int i = 0; i < oLector.FieldCount; i++) { oValores.Add(oLector.IsDBNull(i) ? null : oLector.GetValue(i)); }
                        }
                    }
                }
                catch (SqliteException e) { pStError = e.Message; return 1; }
            }
            pDataOUT = oValores.ToArray();
            return 0;
        }
    }
}
