using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LogicaDatos2.Tests
{
    // What the tests put in place: rows in the SQL Server stand-in, the SAP stand-in's data file,
    // the mail pickup folder and a web root; and SOAP calls to the started services.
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

        // A folder that stands for a service's web root in library calls.
        public static string Raiz()
        {
            string raiz = Path.Combine(Path.GetTempPath(), "raiz_web") + "/";
            Directory.CreateDirectory(raiz);
            return raiz;
        }

        // A SOAP call to a started service, as its clients send it; the text of its result. Operations
        // that touch System.Web (003's WebService, 004's HttpRuntime paths) are reached this way: in
        // the test domain they would switch Mono's configuration to the web one.
        public static string Soap(string servicio, string operacion, string parametros)
        {
            using (WebClient cliente = new WebClient())
            {
                cliente.Encoding = Encoding.UTF8;
                cliente.Headers["Content-Type"] = "text/xml; charset=utf-8";
                cliente.Headers["SOAPAction"] = "\"http://tempuri.org/" + (servicio.EndsWith(".svc") ? "IService1/" : "") + operacion + "\"";
                string respuesta = cliente.UploadString("http://127.0.0.1:8080/" + servicio, "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><" + operacion +
                    " xmlns=\"http://tempuri.org/\">" + parametros + "</" + operacion + "></s:Body></s:Envelope>");
                XmlDocument documento = new XmlDocument();
                documento.LoadXml(respuesta);
                return documento.GetElementsByTagName(operacion + "Result")[0].InnerText;
            }
        }

        public static cls_conexion Biblioteca()
        {
            return new cls_conexion(ConfigurationManager.AppSettings["Servidor"], "EasyGestionEmpresarial", "sa", "sa");
        }
    }
}
