/*
 * Exposes SOAP web methods that each build a new cls_conexion from the "Servidor" app setting plus
 * a fixed database name and login, call the matching method on it, and return its result to the
 * caller unchanged. No state is kept between requests, because every call creates its own
 * cls_conexion, so clients may call the methods in any order. Methods that work with files pass
 * Server.MapPath("."), the physical folder behind the request path, as their base directory.
 * conectar is the one method that creates no cls_conexion.
 */
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using LogicaDatos2;
using ws_comercial.ServicioConectadoSAP;


namespace ws_comercial
{
    /// <summary>
    /// Descripción breve de Service1
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class Service1 : System.Web.Services.WebService
    {
        /// <summary>
        /// The result of foto goes back as the response without a null or length check, so what the
        /// client gets for an unknown id depends entirely on cls_conexion.foto.
        /// </summary>
        [WebMethod]
        public byte[] imagenbajar(string idfoto)
        {
            LogicaDatos2.cls_conexion con = new cls_conexion(ConfigurationManager.AppSettings["Servidor"], "EasyGestionEmpresarial", "sa", "<password>");
            byte[] var_archivo = con.foto(idfoto);
            return var_archivo;
        }

        [WebMethod]
        public byte[] archivo(string sql, string tabla, string maquina)
        {
            // MapPath(".") turns the request's virtual folder into a disk path. archivo gets that
            // path together with the query text, table name and machine name exactly as the client
            // sent them.
            string var_ruta_str = Server.MapPath(".");
            LogicaDatos2.cls_conexion con = new cls_conexion(ConfigurationManager.AppSettings["Servidor"], "EasyGestionEmpresarial", "sa", "<password>");
            byte[] archivo = con.archivo(var_ruta_str, sql, tabla, maquina);
            return archivo;
        }

        /// <summary>
        /// The DataSet, address, seller code, both observations and the IVA decimal are forwarded
        /// as is. The returned string is the only outcome the client sees. An exception thrown by
        /// grabarpedido is not caught here, so ASMX returns it as a SOAP fault.
        /// </summary>
        [WebMethod]
        public string grabarpedido(DataSet ds, string direccion, string codvendedor, string observacionaut, string obsevacionfact, decimal IVA)
        {
            LogicaDatos2.cls_conexion con = new cls_conexion(ConfigurationManager.AppSettings["Servidor"], "EasyGestionEmpresarial", "sa", "<password>");
            string var_msg_str = con.grabarpedido(ds, direccion, codvendedor, observacionaut, obsevacionfact, IVA);

            return var_msg_str;
        }

        /// <summary>
        /// enviaremail passes both addresses, the header and the body text to cls_conexion and
        /// returns its message string, with no checks made here.
        /// </summary>
        [WebMethod]
        public string enviaremail(string dir1, string dir2, string cabecera, string detalle)
        {
            LogicaDatos2.cls_conexion con = new cls_conexion(ConfigurationManager.AppSettings["Servidor"], "EasyGestionEmpresarial", "sa", "<password>");
            string var_msg_str = con.enviaremail(dir1, dir2, cabecera, detalle);

            return var_msg_str;
        }

        /// <summary>
        /// sistema gets the same MapPath base as archivo, plus a file name and an extension given
        /// as separate arguments, and returns the bytes produced by cls_conexion.sistema.
        /// </summary>
        [WebMethod]
        public byte[] sistema(string nombrearchivo, string extencion)
        {
            string var_ruta_str = Server.MapPath(".");
            LogicaDatos2.cls_conexion con = new cls_conexion(ConfigurationManager.AppSettings["Servidor"], "EasyGestionEmpresarial", "sa", "<password>");
            byte[] archivo = con.sistema(var_ruta_str, nombrearchivo, extencion);
            return archivo;
        }

        /// <summary>
        /// archivossistemas takes no client input. It only passes the service's physical folder, so
        /// its result depends only on that folder and on cls_conexion.
        /// </summary>
        [WebMethod]
        public string[] archivossistemas()
        {
            string var_ruta_str = Server.MapPath(".");
            LogicaDatos2.cls_conexion con = new cls_conexion(ConfigurationManager.AppSettings["Servidor"], "EasyGestionEmpresarial", "sa", "<password>");
            string[] archivo = con.archivossistemas(var_ruta_str);
            return archivo;
        }

        /// <summary>
        /// conectar returns a constant and opens no connection. It succeeds even when the
        /// "Servidor" setting or the database is unavailable, so it shows only that the service
        /// answers.
        /// </summary>
        [WebMethod]
        public string conectar()
        {
            return "Conectado a Android...";
        }

        /// <summary>
        /// The DataTable is serialized into the SOAP response, so the client receives its schema
        /// and rows as filled by cls_conexion.
        /// </summary>
        [WebMethod]
        public DataTable CargarFacturasClientes(string id_cliente)
        {
            LogicaDatos2.cls_conexion con = new cls_conexion(ConfigurationManager.AppSettings["Servidor"], "EasyGestionEmpresarial", "sa", "<password>");
            DataTable dt_registro = con.CargarFacturasClientes(id_cliente);
            return dt_registro;
        }

        /// <summary>
        /// Same client id input as CargarFacturasClientes, but the data comes from the SAP-specific
        /// method. Its result is still a DataTable, so callers can treat both variants alike.
        /// </summary>
        [WebMethod]
        public DataTable CargarFacturasClientesSAP(string id_cliente)
        {
            LogicaDatos2.cls_conexion con = new cls_conexion(ConfigurationManager.AppSettings["Servidor"], "EasyGestionEmpresarial", "sa", "<password>");
            DataTable dt_registro = con.CargarFacturasClientesSAP(id_cliente);
            return dt_registro;
        }

        /// <summary>
        /// CargarFacturasClientesSAP2 returns the I110Respuesta type from LogicaDatos2 directly, so
        /// that type's members define this operation's response schema. Changing it changes what
        /// clients receive.
        /// </summary>
        [WebMethod]
        public LogicaDatos2.ServicioConectadoSAP.I110Respuesta CargarFacturasClientesSAP2(string idCliente)
        {
            cls_conexion con = new cls_conexion(ConfigurationManager.AppSettings["Servidor"], "EasyGestionEmpresarial", "sa", "<password>");
            return con.CargarFacturasClientesSAP2(idCliente);
        }

        /// <summary>
        /// EsSAP returns only the bool from TipoEjecucionFlag. TipoEjecucion, further down, returns
        /// the whole DataTable for the same sistema argument.
        /// </summary>
        [WebMethod]
        public bool EsSAP(string sistema)
        {
            LogicaDatos2.cls_conexion con = new cls_conexion(ConfigurationManager.AppSettings["Servidor"], "EasyGestionEmpresarial", "sa", "<password>");
            return con.TipoEjecucionFlag(sistema);
        }

        [WebMethod]
        public DataTable BuscarNotaCredito(string id_cliente, string numero_factura)
        {
            LogicaDatos2.cls_conexion con = new cls_conexion(ConfigurationManager.AppSettings["Servidor"], "EasyGestionEmpresarial", "sa", "<password>");
            DataTable dt_registro = con.BuscarNotaCredito(id_cliente, numero_factura);
            return dt_registro;
        }

        /// <summary>
        /// enviaremail_cobros and enviaremail_cobros_singuardar take identical arguments, including
        /// a DataTable of rows. They differ only in which cls_conexion method they call.
        /// </summary>
        [WebMethod]
        public string enviaremail_cobros(string dir1, string dir2, string cabecera, string detalle, DataTable datos)
        {
            LogicaDatos2.cls_conexion con = new cls_conexion(ConfigurationManager.AppSettings["Servidor"], "EasyGestionEmpresarial", "sa", "<password>");
            string var_msg_str = con.enviaremail_cobros(dir1, dir2, cabecera, detalle, datos);

            return var_msg_str;
        }

        [WebMethod]
        public string enviaremail_cobros_singuardar(string dir1, string dir2, string cabecera, string detalle, DataTable datos)
        {
            LogicaDatos2.cls_conexion con = new cls_conexion(ConfigurationManager.AppSettings["Servidor"], "EasyGestionEmpresarial", "sa", "<password>");
            string var_msg_str = con.enviaremail_cobros_singuardar(dir1, dir2, cabecera, detalle, datos);

            return var_msg_str;
        }

        [WebMethod]
        public DataTable DatosVendedor(string codigovendedor)
        {
            LogicaDatos2.cls_conexion con = new cls_conexion(ConfigurationManager.AppSettings["Servidor"], "EasyGestionEmpresarial", "sa", "<password>");
            DataTable dt_registro = con.DatosVendedor(codigovendedor);
            return dt_registro;
        }


        /// <summary>
        /// MailCliente returns a single string rather than a table, so the client gets whatever
        /// text cls_conexion.MailCliente produces for the id.
        /// </summary>
        [WebMethod]
        public string MailCliente(string numero_idcliente)
        {
            LogicaDatos2.cls_conexion con = new cls_conexion(ConfigurationManager.AppSettings["Servidor"], "EasyGestionEmpresarial", "sa", "<password>");
            string var_mailcliente = con.MailCliente(numero_idcliente);
            return var_mailcliente;
        }

        /// <summary>
        /// SecuencialesVendedor needs both the seller code and the seller's user name, and passes
        /// them in that order.
        /// </summary>
        [WebMethod]
        public DataTable SecuencialesVendedor(string codigovendedor, string usuario_vendedor)
        {
            LogicaDatos2.cls_conexion con = new cls_conexion(ConfigurationManager.AppSettings["Servidor"], "EasyGestionEmpresarial", "sa", "<password>");
            DataTable dt_registro = con.SecuencialesVendedor(codigovendedor, usuario_vendedor);
            return dt_registro;
        }

        /// <summary>
        /// RecuperarCorreo and ObtenerTotal both take a secuencial and a user, in that order, and
        /// each returns a DataTable.
        /// </summary>
        [WebMethod]
        public DataTable RecuperarCorreo(string secuencial, string usuario)
        {
            LogicaDatos2.cls_conexion con = new cls_conexion(ConfigurationManager.AppSettings["Servidor"], "EasyGestionEmpresarial", "sa", "<password>");
            DataTable dt_registro = con.RecuperarCorreo(secuencial, usuario);
            return dt_registro;
        } 

        [WebMethod]
        public DataTable TipoEjecucion(string sistema)
        {
            LogicaDatos2.cls_conexion con = new cls_conexion(ConfigurationManager.AppSettings["Servidor"], "EasyGestionEmpresarial", "sa", "<password>");
            DataTable dt_registro = con.TipoEjecucion(sistema);
            return dt_registro;
        }      
        
        [WebMethod]
        public DataTable ObtenerTotal(string secuencial, string usuario)
        {
            LogicaDatos2.cls_conexion con = new cls_conexion(ConfigurationManager.AppSettings["Servidor"], "EasyGestionEmpresarial", "sa", "<password>");
            DataTable dt_registro = con.ObtenerTotal(secuencial, usuario);
            return dt_registro;
        } 
        
        /// <summary>
        /// ObtenerUsuarios is the only DataTable query here that takes no arguments.
        /// </summary>
        [WebMethod]
        public DataTable ObtenerUsuarios()
        {
            LogicaDatos2.cls_conexion con = new cls_conexion(ConfigurationManager.AppSettings["Servidor"], "EasyGestionEmpresarial", "sa", "<password>");
            DataTable dt_registro = con.ObtenerUsuarios();
            return dt_registro;
        } 
        
        
        [WebMethod]
        public DataTable ObtenerSecuenciales(string usuario)
        {
            LogicaDatos2.cls_conexion con = new cls_conexion(ConfigurationManager.AppSettings["Servidor"], "EasyGestionEmpresarial", "sa", "<password>");
            DataTable dt_registro = con.ObtenerSecuenciales(usuario);
            return dt_registro;
        }

        [WebMethod]
        public DataTable CodigoVendedor(string nombre_vendedor)
        {
            LogicaDatos2.cls_conexion con = new cls_conexion(ConfigurationManager.AppSettings["Servidor"], "EasyGestionEmpresarial", "sa", "<password>");
            DataTable dt_registro = con.CodigoVendedor(nombre_vendedor);
            return dt_registro;
        }

        /// <summary>
        /// SecuencialAsignado returns a message string computed from the seller's user name alone.
        /// </summary>
        [WebMethod]
        public string SecuencialAsignado(string usuario_vendedor)
        {
            LogicaDatos2.cls_conexion con = new cls_conexion(ConfigurationManager.AppSettings["Servidor"], "EasyGestionEmpresarial", "sa", "<password>");
            string var_msg_str = con.SecuencialAsignado(usuario_vendedor);

            return var_msg_str;
        }   
        
        /// <summary>
        /// AnularSecuencial sends a whole DataTable from the client and returns a status string.
        /// Its row layout must match what cls_conexion.AnularSecuencial reads.
        /// </summary>
        [WebMethod]
        public string AnularSecuencial(DataTable datos)
        {
            LogicaDatos2.cls_conexion con = new cls_conexion(ConfigurationManager.AppSettings["Servidor"], "EasyGestionEmpresarial", "sa", "<password>");
            string var_msg_str = con.AnularSecuencial(datos);

            return var_msg_str;
        }

        /// <summary>
        /// ProductosEstadoR forwards the restringidos text unchanged, and the string it returns is
        /// the response.
        /// </summary>
        [WebMethod]
        public string ProductosEstadoR(string restringidos)
        {
            LogicaDatos2.cls_conexion con = new cls_conexion(ConfigurationManager.AppSettings["Servidor"], "EasyGestionEmpresarial", "sa", "<password>");
            string var_msg_str = con.ProductosEstadoR(restringidos);

            return var_msg_str;
        }
    }
}
