/*
 * Declares the WCF contract that clients call. Every member is an independent operation: it takes
 * strings, numbers or ADO.NET tables, and it returns strings, byte arrays, tables, flags or a
 * decimal. The contract holds no shared state and sets no order of calls, so each operation must
 * stand on its own. The implementing class decides what runs behind each one. Because tables, data
 * sets, byte arrays and a dictionary cross the wire, serializer rules and the binding's message
 * size limits apply to nearly every operation.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using LogicaDatos2.ServicioConectadoSAP;

namespace ws_comercial2
{
    /// <summary>
    /// Without this attribute the interface cannot serve as an endpoint contract. Only members
    /// marked with OperationContract are exposed; any other member would be left out.
    /// </summary>
    [ServiceContract]
    public interface IService1
    {
        /// <summary>
        /// Each operation is published under its method name, and that name also forms its action.
        /// Renaming a method or changing its parameters changes the wire contract that existing
        /// clients were generated against.
        /// </summary>
        [OperationContract]
        string GetData(int value);

        /// <summary>
        /// Byte arrays are sent whole inside the message. A large result can exceed the binding's
        /// maximum received message size unless that quota is raised on both ends.
        /// </summary>
        [OperationContract]
        byte[] imagenbajar(string idfoto);

        [OperationContract]
        byte[] archivo(string sql, string tabla, string maquina);

        /// <summary>
        /// Every DataTable sent or returned needs a TableName. The data contract serializer throws
        /// on an unnamed table, so implementations building tables in code must set one.
        /// </summary>
        [OperationContract]
        DataTable SimularParticionPedidos(DataTable pedidoCab, DataTable pedidoDet);

        /// <summary>
        /// The DataSet travels with its schema, so the caller's table and column names arrive
        /// intact. The implementation depends on those names matching what it reads.
        /// </summary>
        [OperationContract]
        string grabarpedido(DataSet ds, string direccion, string codvendedor, string observacionaut, string obsevacionfact, decimal IVA);

        [OperationContract]
        string enviaremail(string dir1, string dir2, string cabecera, string detalle);

        [OperationContract]
        byte[] sistema(string nombrearchivo, string extencion);

        [OperationContract]
        string[] archivossistemas();

        [OperationContract]
        string conectar();

        [OperationContract]
        DataTable CargarFacturasClientes(string id_cliente);

        [OperationContract]
        DataTable HistorialLicenciasControlados(string numeroIdcliente);

        [OperationContract]
        Byte[] ReportePDF(string idDevolucion);

        [OperationContract]
        string AnularDevolucion(int idDevolucion);

        [OperationContract]
        DataTable obtenerDevolucionCabecera(string idDevolucion);

        [OperationContract]
        DataTable obtenerDevolucionesCabecera(string desde, string hasta, string sqlEstado);

        [OperationContract]
        DataTable obtenerDevolucionesDetalles(string iddevoluciones);

        /// <summary>
        /// The dictionary is sent in full, with every byte array in the same message. Several large
        /// attachments add up against the same size quota as the other binary results.
        /// </summary>
        [OperationContract]
        String enviarEmailDevolucionesFile(string emailusu, string emailusu1, string cabecera, string contenido, Dictionary<string, byte[]> stream);

        [OperationContract]
        String enviarEmailDevoluciones(string emailusu, string emailusu1, string cabecera, string contenido);

        [OperationContract]
        DataTable ConsultaImpresion(int numeroDevolucion);

        [OperationContract]
        DataTable ConsultaImpresiones(string numeroDevoluciones);

        [OperationContract]
        DataTable TipoDevoluciones();

        [OperationContract]
        DataTable BodegaDevoluciones();

        [OperationContract]
        DataTable FacturaDevolucion(string factura, string idCliente, string fechaI, string fechaF);

        [OperationContract]
        DataTable CargarLotesArticulos(string articulos);

        [OperationContract]
        DataTable FacturasDevolucion(string articulo, string fechaI, string fechaF, string idcliente);

        [OperationContract]
        decimal Iva();

        [OperationContract]
        DataTable RecibosDeCobro(string usuario);

        [OperationContract]
        string GuardarDevolucion(DataTable det, string usuario, string numeroIdcliente, decimal total, decimal subtotal, decimal descuento, decimal tarifa12, decimal tarifa0, decimal iva, string tipo, string causa, string estado, string guia);

        [OperationContract]
        DataTable RecibosDeCobroFiltros(string usuario, string fechaInicio, string fechaFin);

        [OperationContract]
        string ActualizarEstadoReciboCobro(string estado, string secuencial, string observacion);

        [OperationContract]
        DataTable CargarFacturasClientesSAP(string id_cliente);

        [OperationContract]
        DataTable RetencionesComercial();

        [OperationContract]
        DataTable NomenclaturasComercial();

        [OperationContract]
        DataTable FacturaMatriz(string serieFactura);

        [OperationContract]
        DataTable Cuentas();

        [OperationContract]
        DataTable Bancos();

        /// <summary>
        /// This operation returns I110Respuesta rather than a DataTable, so clients receive that
        /// type's own shape and not a table with a schema.
        /// </summary>
        [OperationContract]
        I110Respuesta CargarFacturasClientesSAP2(string idCliente);

        [OperationContract]
        bool EsSAP(string sistema);

        [OperationContract]
        bool VerificarRetencionImpuesto(string factura, string impuesto);

        [OperationContract]
        DataTable BuscarNotaCredito(string id_cliente, string numero_factura);

        [OperationContract]
        string CupoSAP(string client);

        [OperationContract]
        DataTable CargarTRM(string trm);

        [OperationContract]
        DataTable EmailVendedor(string nombreUsuario);

        [OperationContract]
        string enviaremail_cobros(string dir1, string dir2, string cabecera, string detalle, DataTable datos);

        [OperationContract]
        string enviaremail_cobros_singuardar(string dir1, string dir2, string cabecera, string detalle, DataTable datos);

        [OperationContract]
        DataTable DatosVendedor(string codigovendedor);

        [OperationContract]
        string MailCliente(string numero_idcliente);

        [OperationContract]
        string InsertarDepositos(DataTable dttabla, string recibosPendientes);

        /// <summary>
        /// Generated client proxies may present this list as a string array, depending on how the
        /// proxy was generated. Callers should not rely on a List type on their side.
        /// </summary>
        [OperationContract]
        List<string> NotasCreditoAlmacenadas();

        [OperationContract]
        DataTable Depositos(string ruc);

        [OperationContract]
        DataTable SecuencialesVendedor(string codigovendedor, string usuario_vendedor);

        [OperationContract]
        DataTable RecuperarCorreo(string secuencial, string usuario);

        [OperationContract]
        DataTable TipoEjecucion(string sistema);

        [OperationContract]
        DataTable ObtenerTotal(string secuencial, string usuario);

        [OperationContract]
        DataTable ObtenerUsuarios();

        [OperationContract]
        DataTable ObtenerSecuenciales(string usuario);

        [OperationContract]
        DataTable CodigoVendedor(string nombre_vendedor);

        [OperationContract]
        string SecuencialAsignado(string usuario_vendedor);

        [OperationContract]
        string AnularSecuencial(DataTable datos);

        [OperationContract]
        string ProductosEstadoR(string restringidos);

        [OperationContract]
        DataTable ObtenerDevolucionNotaCredito(string idDocumento, string anio, string cliente);

        /// <summary>
        /// Here a table is the input rather than the result. The TableName rule applies in the
        /// client-to-service direction as well.
        /// </summary>
        [OperationContract]
        DataTable VerificarBonificacionMatriz(DataTable codigosArticulos);

        /// <summary>
        /// Takes no arguments and depends on nothing sent by the client. Callers can therefore
        /// invoke it before any other operation.
        /// </summary>
        [OperationContract]
        string ObtenerVersion();
    }
}
