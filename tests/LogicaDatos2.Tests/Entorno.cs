using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LogicaDatos2.Tests
{
    // What the tests put in place: rows in the SQL Server stand-in, the SAP stand-in's data file,
    // the mail pickup folder and a web root for the services' files.
    static class Entorno
    {
        const string Conexion = "Data Source=127.0.0.1;Initial Catalog=EasyGestionEmpresarial;User ID=sa;Password=sa";
        public static readonly string Correo = "/tmp/comercial/correo-pruebas";
        public static readonly string DatosSap = Environment.GetEnvironmentVariable("SAP_DATOS") ?? "/tmp/comercial/sap.xml";

        public static DataTable Consultar(string sql, params object[] valores)
        {
            using (SqlConnection con = new SqlConnection(Conexion))
            using (SqlCommand cmd = new SqlCommand(sql, con))
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                for (int i = 0; i < valores.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, valores[i] ?? DBNull.Value);
                DataTable dt = new DataTable();
                da.Fill(dt);
                return dt;
            }
        }

        public static void Ejecutar(string sql, params object[] valores)
        {
            Consultar(sql, valores);
        }

        public static void Vaciar(params string[] tablas)
        {
            foreach (string tabla in tablas)
                Ejecutar("DELETE FROM " + tabla);
        }

        public static void Sap(string xml)
        {
            File.WriteAllText(DatosSap, "<Datos>" + xml + "</Datos>");
        }

        public static void ModoSap(bool sap)
        {
            Vaciar("par.tbl_par_EjecucionEasyGestionEmpresarialSAP");
            Ejecutar("INSERT INTO par.tbl_par_EjecucionEasyGestionEmpresarialSAP (eje_sistema, eje_ejecucion) VALUES ('COMERCIALDESCONECTADO', @p0)", sap ? "SAP" : "LOCAL");
        }

        public static string[] Correos()
        {
            Directory.CreateDirectory(Correo);
            return Directory.GetFiles(Correo, "*.eml");
        }

        public static void VaciarCorreo()
        {
            foreach (string archivo in Correos())
                File.Delete(archivo);
        }

        // The web root that the hosting gives 004's operations (HttpRuntime.AppDomainAppPath).
        public static string RaizWeb()
        {
            string raiz = Path.Combine(Path.GetTempPath(), "raiz_web") + "/";
            Directory.CreateDirectory(raiz);
            AppDomain.CurrentDomain.SetData(".appPath", raiz);
            return raiz;
        }

        public static cls_conexion Biblioteca()
        {
            return new cls_conexion(ConfigurationManager.AppSettings["Servidor"], "EasyGestionEmpresarial", "sa", "sa");
        }
    }
}
