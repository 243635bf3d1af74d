/*
 * Exposes the service's operations as a thin pass-through layer. Each method builds a new
 * cls_conexion from connection settings, forwards its arguments to the matching cls_conexion
 * method and returns that result unchanged. The settings come from appSettings and are read once,
 * when the type is first used. Two sets exist: the primary one and a commercial one. Both point at
 * the same fixed database name. No state is shared between calls except these static settings, so
 * operations can be called in any order. Operations that work with files also pass the
 * application's physical root path, so paths resolve against the deployed site.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Web; // HttpContext name space reference
using System.Data;
using LogicaDatos2;
using LogicaDatos2.ServicioConectadoSAP;

namespace ws_comercial2
{
    /// <summary>
    /// Has no instance fields, so every operation depends only on its arguments and the static
    /// settings below.
    /// </summary>
    public class Service1 : IService1
    {
        /// <summary>
        /// AppSettings yields null for a missing key, and that null is passed to cls_conexion
        /// unchanged; the value is read once per app domain, not per request.
        /// </summary>
        private static readonly string Servidor = ConfigurationManager.AppSettings["Servidor"];
        /// <summary>
        /// A compile-time constant shared by both connection sets, so changing the database name
        /// means rebuilding, unlike the server and login values, which come from configuration.
        /// </summary>
        private const string BaseDatos = "EasyGestionEmpresarial";
        private static readonly string Usuario = ConfigurationManager.AppSettings["Usuario"];
        private static readonly string Clave = ConfigurationManager.AppSettings["Clave"];

        /// <summary>
        /// This second set is used only by NomenclaturasComercial and ObtenerDevolucionNotaCredito;
        /// every other operation uses the primary Servidor/Usuario/Clave set.
        /// </summary>
        private static readonly string ServidorComercial = ConfigurationManager.AppSettings["ServidorComercial"];
        private static readonly string UsuarioComercial = ConfigurationManager.AppSettings["UsuarioComercial"];
        private static readonly string ClaveComercial = ConfigurationManager.AppSettings["ClaveComercial"];

        public string GetData(int value)
        {
                // Touches no database, e.g. value 5 yields "You entered: 5".
                return string.Format("You entered: {0}", value);
        }

        public byte[] imagenbajar(string  idfoto)
        {
            // A fresh cls_conexion per call means nothing is cached at this level between
            // requests; the photo bytes come back exactly as csql.foto returns them.
            cls_conexion csql = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return csql.foto(idfoto);
        }

        public byte[] archivo(string sql, string tabla, string maquina)
        {
            // AppDomainAppPath is the physical folder of the application root; it is passed first
            // here, ahead of the caller's sql, tabla and maquina arguments.
            string basePath = System.Web.HttpRuntime.AppDomainAppPath;
            cls_conexion csql = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return csql.archivo(basePath, sql, tabla, maquina);
            
        }

        public DataTable SimularParticionPedidos(DataTable pedidoCab, DataTable pedidoDet)
        {
            // The local variable shares the name of its type, which C# allows; inside these
            // methods, cls_conexion.Method(...) is an instance call on this local object.
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.SimularParticionPedidos(pedidoCab, pedidoDet);
        }

        /// <summary>
        /// The dataset, both observation texts and the IVA value are forwarded as received, with no
        /// checks here; the returned string is whatever cls_conexion.grabarpedido produces.
        /// </summary>
        public string grabarpedido(DataSet  ds, string direccion, string codvendedor, string observacionaut, string obsevacionfact, decimal IVA)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.grabarpedido(ds, direccion, codvendedor, observacionaut, obsevacionfact, IVA);
        }

        /// <summary>
        /// Same pattern as the other mail operations: two addresses, a subject-like header and a
        /// body, with the outcome reported as a string.
        /// </summary>
        public string enviaremail(string dir1, string dir2, string cabecera, string detalle)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.enviaremail(dir1, dir2, cabecera, detalle);

        }

        /// <summary>
        /// Relies on the root path like archivo, so the file name and extension are resolved by
        /// cls_conexion relative to the deployed application folder.
        /// </summary>
        public byte[] sistema(string nombrearchivo, string extencion)

        {
            string basePath = System.Web.HttpRuntime.AppDomainAppPath;
            cls_conexion csql = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return csql.sistema(basePath, nombrearchivo, extencion);

        }
        /// <summary>
        /// Only the base path is supplied; the array of names is returned exactly as
        /// cls_conexion.archivossistemas builds it.
        /// </summary>
        public string[] archivossistemas()
        {
            string basePath = System.Web.HttpRuntime.AppDomainAppPath;
            cls_conexion csql = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            
            return csql.archivossistemas(basePath);

        }

        /// <summary>
        /// Returns a fixed text without creating a connection, so a client can tell the service is
        /// reachable apart from whether the database is.
        /// </summary>
        public string conectar()
        {
            return "Conectado a Android...";
        }

        /// <summary>
        /// This is the non-SAP variant; CargarFacturasClientesSAP and CargarFacturasClientesSAP2
        /// below take the same client id but call different cls_conexion methods.
        /// </summary>
        public DataTable CargarFacturasClientes(string id_cliente)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.CargarFacturasClientes(id_cliente);
        }

        public DataTable HistorialLicenciasControlados(string numeroIdcliente)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.HistorialLicenciasControlados(numeroIdcliente);
        }

        //******************************************* WCF DEVOLUCIONES **********************************************
        public Byte[] ReportePDF(string idDevolucion)
        {
            // Unlike archivo and sistema, the root path is passed as the second argument here,
            // after the return id.
            var rutaServidor = System.Web.HttpRuntime.AppDomainAppPath;
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.ReportePDF(idDevolucion, rutaServidor);
        }

        /// <summary>
        /// The return is identified by an int here, whereas the lookups below take the id as a
        /// string.
        /// </summary>
        public string AnularDevolucion(int idDevolucion)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.AnularDevolucion(idDevolucion);
        }

        public DataTable obtenerDevolucionCabecera(string idDevolucion)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.obtenerDevolucionCabecera(idDevolucion);
        }

        /// <summary>
        /// The date bounds and the state filter stay strings and are not parsed or validated here;
        /// any format rules live in cls_conexion.
        /// </summary>
        public DataTable obtenerDevolucionesCabecera(string desde, string hasta, string sqlEstado)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.obtenerDevolucionesCabecera(desde, hasta, sqlEstado);
        }

        /// <summary>
        /// The parameter is plural and a plain string, so any list format it carries is interpreted
        /// by cls_conexion, not here.
        /// </summary>
        public DataTable obtenerDevolucionesDetalles(string iddevoluciones)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.obtenerDevolucionesDetalles(iddevoluciones);
        }

        /// <summary>
        /// The attachment dictionary is handed over as-is; this method neither copies nor checks
        /// it.
        /// </summary>
        public String enviarEmailDevolucionesFile(string emailusu, string emailusu1, string cabecera, string contenido, Dictionary<string, byte[]> stream)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.enviarEmailDevolucionesFile(emailusu, emailusu1, cabecera, contenido, stream);
        }

        public String enviarEmailDevoluciones(string emailusu, string emailusu1, string cabecera, string contenido)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.enviarEmailDevoluciones(emailusu, emailusu1, cabecera, contenido);
        }

        /// <summary>
        /// ConsultaImpresion takes one int number, while ConsultaImpresiones below takes a single
        /// string for several numbers.
        /// </summary>
        public DataTable ConsultaImpresion(int numeroDevolucion)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.ConsultaImpresion(numeroDevolucion);
        }

        public DataTable ConsultaImpresiones(string numeroDevoluciones)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.ConsultaImpresiones(numeroDevoluciones);
        }

        //******************************************* VERSION 2 ****************************************************
        public DataTable TipoDevoluciones()
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.TipoDevoluciones();
        }

        public DataTable BodegaDevoluciones()
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.BodegaDevoluciones();
        }

        /// <summary>
        /// Four string filters are forwarded positionally; FacturasDevolucion further down takes a
        /// different argument order (articulo, fechaI, fechaF, idcliente).
        /// </summary>
        public DataTable FacturaDevolucion(string factura, string idCliente, string fechaI, string fechaF)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.FacturaDevolucion(factura, idCliente, fechaI, fechaF);
        }

        public DataTable CargarLotesArticulos(string articulos)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.CargarLotesArticulos(articulos);
        }

        //******************************************* VALIDACION DEVOLUCIONES ****************************************************
        public DataTable FacturasDevolucion(string articulo, string fechaI, string fechaF, string idcliente)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.FacturasDevolucion(articulo, fechaI, fechaF, idcliente);
        }

        /// <summary>
        /// Returns the decimal from cls_conexion.Iva directly, with no rounding or default applied
        /// here.
        /// </summary>
        public decimal Iva()
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.Iva();
        }

        public DataTable RecibosDeCobro(string usuario)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.RecibosDeCobro(usuario);
        }

        /// <summary>
        /// All thirteen values are forwarded by position in the same order, so adding or reordering
        /// a parameter must be mirrored in the cls_conexion call below.
        /// </summary>
        public string GuardarDevolucion(DataTable det, string usuario, string numeroIdcliente, decimal total, decimal subtotal, decimal descuento,
            decimal tarifa12, decimal tarifa0, decimal iva, string tipo, string causa, string estado, string guia)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.GuardarDevolucion(det, usuario, numeroIdcliente, total, subtotal, descuento, tarifa12, tarifa0, iva, tipo, causa,
                estado, guia);
        }

        /// <summary>
        /// Same as RecibosDeCobro, with a start and end date added as unparsed strings.
        /// </summary>
        public DataTable RecibosDeCobroFiltros(string usuario, string fechaInicio, string fechaFin)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.RecibosDeCobroFiltros(usuario, fechaInicio, fechaFin);
        }

        /// <summary>
        /// The new state, the sequence number and the note are all strings, and the outcome is
        /// reported back as a string.
        /// </summary>
        public string ActualizarEstadoReciboCobro(string estado, string secuencial, string observacion)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.ActualizarEstadoReciboCobro(estado, secuencial, observacion);
        }

        public DataTable CargarFacturasClientesSAP(string id_cliente)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.CargarFacturasClientesSAP(id_cliente);
        }

        public DataTable RetencionesComercial()
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.RetencionesComercial();
        }

        public DataTable NomenclaturasComercial()
        {
            // Uses the commercial settings, so this query can target a different server and login
            // than its neighbours, while keeping the same database name.
            cls_conexion cls_conexion = new cls_conexion(ServidorComercial, BaseDatos, UsuarioComercial, ClaveComercial);
            return cls_conexion.NomenclaturasComercial();
        }

        public DataTable FacturaMatriz(string serieFactura)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.FacturaMatriz(serieFactura);
        }

        public DataTable Cuentas()
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.Cuentas();
        }

        public DataTable Bancos()
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.Bancos();
        }

        /// <summary>
        /// Returns I110Respuesta from the LogicaDatos2.ServicioConectadoSAP namespace instead of a
        /// DataTable, so clients of this variant get a different result shape.
        /// </summary>
        public I110Respuesta CargarFacturasClientesSAP2(string idCliente)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.CargarFacturasClientesSAP2(idCliente);
        }

        /// <summary>
        /// The public name differs from the call: this returns TipoEjecucionFlag's bool, while
        /// TipoEjecucion below returns a table for the same sistema argument.
        /// </summary>
        public bool EsSAP(string sistema)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.TipoEjecucionFlag(sistema);
        }

        public bool VerificarRetencionImpuesto(string factura, string impuesto)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.VerificarRetencionImpuesto(factura, impuesto);
        }

        public DataTable BuscarNotaCredito(string id_cliente, string numero_factura)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.BuscarNotaCredito(id_cliente, numero_factura);
        }

        /// <summary>
        /// Forwards to cls_conexion.cupoSAP, which starts with a lowercase c.
        /// </summary>
        public string CupoSAP(string client)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.cupoSAP(client);
        }

        public DataTable CargarTRM(string trm)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            // Both calls use the same instance. EjecturaSQL runs only when EsConsulta returns true
            // for the same text, and its result table is named "tbl". Otherwise the operation
            // returns null, so callers must handle a null table.
            return cls_conexion.EsConsulta(trm) ? cls_conexion.EjecturaSQL(trm, "tbl") : null;
        }

        public DataTable EmailVendedor(string nombreUsuario)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.EmailVendedor(nombreUsuario);
        }

        /// <summary>
        /// enviaremail_cobros and enviaremail_cobros_singuardar take identical arguments and differ
        /// only in which cls_conexion method they call.
        /// </summary>
        public string enviaremail_cobros(string dir1, string dir2, string cabecera, string detalle, DataTable datos)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.enviaremail_cobros(dir1, dir2, cabecera, detalle, datos);
        }

        public string enviaremail_cobros_singuardar(string dir1, string dir2, string cabecera, string detalle, DataTable datos)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.enviaremail_cobros_singuardar(dir1, dir2, cabecera, detalle, datos);
        }

        public DataTable DatosVendedor(string codigovendedor)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.DatosVendedor(codigovendedor);
        }

        /// <summary>
        /// Returns a single string for the client id instead of a table, as produced by
        /// cls_conexion.MailCliente.
        /// </summary>
        public string MailCliente(string numero_idcliente)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.MailCliente(numero_idcliente);
        }

        /// <summary>
        /// Both the deposit rows and the pending-receipts string go to cls_conexion in one call;
        /// this layer does not split the work.
        /// </summary>
        public string InsertarDepositos(DataTable dttabla, string recibosPendientes)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.InsertarDepositos(dttabla, recibosPendientes);
        }

        /// <summary>
        /// The list is returned as built by cls_conexion, with no filtering or ordering added.
        /// </summary>
        public List<string> NotasCreditoAlmacenadas()
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.NotasCreditoAlmacenadas();
        }

        public DataTable Depositos(string ruc)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.Depositos(ruc);
        }

        public DataTable SecuencialesVendedor(string codigovendedor, string usuario_vendedor)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.SecuencialesVendedor(codigovendedor, usuario_vendedor);
        }

        public DataTable RecuperarCorreo(string secuencial, string usuario)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.RecuperarCorreo(secuencial, usuario);
        }

        /// <summary>
        /// Same input as EsSAP but returns the full table rather than a flag.
        /// </summary>
        public DataTable TipoEjecucion(string sistema)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.TipoEjecucion(sistema);
        }

        public DataTable ObtenerTotal(string secuencial, string usuario)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.ObtenerTotal(secuencial, usuario);
        }

        public DataTable ObtenerUsuarios()
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.ObtenerUsuarios();
        }

        /// <summary>
        /// Takes only the user, whereas SecuencialesVendedor above also needs a seller code.
        /// </summary>
        public DataTable ObtenerSecuenciales(string usuario)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.ObtenerSecuenciales(usuario);
        }

        public DataTable CodigoVendedor(string nombre_vendedor)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.CodigoVendedor(nombre_vendedor);
        }

        /// <summary>
        /// Returns one string per seller user instead of a table.
        /// </summary>
        public string SecuencialAsignado(string usuario_vendedor)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.SecuencialAsignado(usuario_vendedor);
        }

        /// <summary>
        /// The whole table of rows is passed in a single call; no per-row loop happens here.
        /// </summary>
        public string AnularSecuencial(DataTable datos)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.AnularSecuencial(datos);
        }

        public string ProductosEstadoR(string restringidos)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.ProductosEstadoR(restringidos);
        }

        public DataTable ObtenerDevolucionNotaCredito(string idDocumento, string anio, string cliente)
        {
            // The second operation that switches to the commercial connection settings; the
            // document id, year and client are forwarded unchanged.
            cls_conexion cls_conexion = new cls_conexion(ServidorComercial, BaseDatos, UsuarioComercial, ClaveComercial);
            return cls_conexion.ObtenerDevolucionNotaCredito(idDocumento, anio, cliente);
        }

        /// <summary>
        /// Takes a DataTable of article codes as input and returns a DataTable, both handled
        /// entirely by cls_conexion.
        /// </summary>
        public DataTable VerificarBonificacionMatriz(DataTable codigosArticulos)
        {
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.VerificarBonificacionMatriz(codigosArticulos);
        }

        public string ObtenerVersion()
        {
            // Opens a primary-settings connection like the data operations, so, unlike conectar,
            // the reply depends on that connection.
            cls_conexion cls_conexion = new cls_conexion(Servidor, BaseDatos, Usuario, Clave);
            return cls_conexion.ObtenerVersion();
        }
    }
}
