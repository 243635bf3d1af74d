/*
 * Reads, saves, voids and prints commercial returns, which are headers in
 * tbl_DevolucionesComercial_cab with lines in tbl_DevolucionesComercial_det. Writes go through the
 * Entity Framework context Model1 inside one transaction per call. Reads build SQL text for
 * EjecturaSQL or EjecutarConsultaParametrizada and return DataTables. GuardarDevolucion splits the
 * input lines by invoice series, prices each group, and saves one header per group, linking the
 * headers through dev_padre to the first one saved. ReportePDF combines its line query with
 * obtenerDevolucionesDetalles and obtenerDevolucionCabecera to fill a Crystal report and returns
 * the exported PDF bytes.
 */
using LogicaDatos2.EF;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Linq;
using LogicaDatos2.Reportes;
using ICSharpCode.SharpZipLib.Zip;
using CrystalDecisions.Shared;
using CrystalDecisions.CrystalReports.Engine;



namespace LogicaDatos2
{
    public partial class cls_conexion
    {
        /// <summary>
        /// Doubles every single quote so the value stays inside the quoted SQL literal it is placed
        /// in; for example, a'b becomes a''b. A null value becomes an empty string.
        /// </summary>
        private static string EscaparTextoSql(string valor)
        {
            return valor == null ? string.Empty : valor.Replace("'", "''");
        }

        /// <summary>
        /// Requires a return with at least one line, because Rows[0] of the detail and header
        /// tables is read without a check; an empty result throws inside the try, and the finally
        /// block still closes the report. The folder pathRoot must contain a ReportesDevoluciones
        /// subfolder for the export.
        /// </summary>
        public byte[] ReportePDF(string idDevolucion,string pathRoot) {

            // Returns one row per distinct line, with the expiry as yyyy/mm/dd text (CONVERT style
            // 111) and an always empty barra column, matching the columns of
            // ReporteDevolucionDataSet.
            string sql = $@"
                             select distinct
             dev_numero_devolucion, det.ded_codigo_producto
            ,a.descripcion, det.ded_entero, det.ded_unidad, ded_lote, ded_serie_factura
            ,CONVERT(varchar,ded_fecha_expiracion,111) AS ded_fecha_expiracion, '' as barra
            from [EasygestionEmpresarial].[com].[tbl_DevolucionesComercial_det] det(nolock)
            inner join [EasygestionEmpresarial].dbo.tbl_articulos a (nolock) on a.codigo = det.ded_codigo_producto
            
            where det.dev_numero_devolucion  = '{EscaparTextoSql(idDevolucion)}'";
            DataTable dt = EjecturaSQL(sql, "tbl_DevolucionesComercial_cab");

            // Supplies the header values for the report parameters set below.
            DataTable detalles = obtenerDevolucionesDetalles(idDevolucion);

            ReporteDevolucionDataSet myDataset = new ReporteDevolucionDataSet();

            // este for es para recorrer las filas del DataTable y agregar al DataSet
            foreach (DataRow row in dt.Rows)
            {
                DataRow newRow = myDataset.Tables[0].NewRow();
                
                    newRow["ded_codigo_producto"] = row["ded_codigo_producto"];
                newRow["descripcion"] = row["descripcion"];
                newRow["ded_entero"] = row["ded_entero"];
                newRow["ded_unidad"] = row["ded_unidad"];
                newRow["ded_lote"] = row["ded_lote"];
                newRow["ded_serie_factura"] = row["ded_serie_factura"];
                newRow["ded_fecha_expiracion"] = row["ded_fecha_expiracion"];
                newRow["barra"] = row["barra"];

                myDataset.Tables[0].Rows.Add(newRow);

            }//fin del foreach

            //INSTANCIA AL REPORTE


            CrystalReport1 reportDocument = new CrystalReport1();
            try
            {
                // SE LE PASA LA DATA AL REPORTE
                reportDocument.SetDataSource(myDataset);
                reportDocument.SetDatabaseLogon("<db-user>", "<db-password>", @"reportdb.example", "EasygestionEmpresarial");

                // AGREGAR LOS PARAMATROS AL REPORTE

                reportDocument.SetParameterValue("serie_devolucion", detalles.Rows[0]["dev_serie_devolucion"].ToString());
                // This lookup and the ones around it rely on DataRow name lookup falling back to
                // case-insensitive matching, since the detail query names these columns
                // DEV_serie_DEVOLUCION, NOMBRE, RUC, DIRECCION and FECHA_DEV; DIRECCION is always
                // an empty string there.
                reportDocument.SetParameterValue("razon_social", detalles.Rows[0]["NOMBRE"].ToString());
                reportDocument.SetParameterValue("RUC", detalles.Rows[0]["ruc"].ToString());            
                reportDocument.SetParameterValue("DIRECCION", detalles.Rows[0]["direccion"].ToString());            
                reportDocument.SetParameterValue("fecha_emision", detalles.Rows[0]["fecha_dev"].ToString());


                //GUARDAR VENDEDOR
                var cabecera = obtenerDevolucionCabecera(idDevolucion);
                // The header query uses inner joins to clients and users, so a return missing
                // either one gives no row and this line throws.
                reportDocument.SetParameterValue("VENDEDOR_NOMBRE", cabecera.Rows[0]["VENDEDOR_NOMBRE"].ToString());
                reportDocument.SetParameterValue("VENDEDOR", cabecera.Rows[0]["dev_usuario"].ToString());

                //RUTA PARA EL REPORTE PDF
                var pathPdf = pathRoot + "//ReportesDevoluciones//" + DateTime.Now.ToString("yyyyMMddHHmmss_") + detalles.Rows[0]["dev_serie_devolucion"].ToString() + ".pdf";
                // The file name is the current time as yyyyMMddHHmmss_ followed by the return
                // series, for example <time>_abc-001-000000123.pdf, so exports made in different
                // seconds get different names.
                reportDocument.ExportToDisk(ExportFormatType.PortableDocFormat, pathPdf);

                // LEER EL PDF
                var bytesPDF = System.IO.File.ReadAllBytes(pathPdf);
                // The bytes are read back from the exported file, which stays on disk.
                return bytesPDF;
            }
            finally
            {
                // Runs whether the export succeeded or threw, after the bytes have been read.
                reportDocument.Close();
                reportDocument.Dispose();
            }
        }

        /// <summary>
        /// Sets one header's state to Anulado in a transaction. It returns OK on success, or the
        /// exception message after a rollback.
        /// </summary>
        public string AnularDevolucion(int idDevolucion) {
            string msg;

            using (var db = new EF.Model1()) {
                using(var transaction = db.Database.BeginTransaction()) {
                    try {
                        var devolucion =
                            db.tbl_DevolucionesComercial_cab.FirstOrDefault(x => x.dev_numero_devolucion == idDevolucion);
                        // If no header has this number, devolucion is null and this line throws
                        // NullReferenceException, so the caller gets that exception's message
                        // instead of OK.
                        devolucion.dev_estado = "Anulado";
                        db.SaveChanges();
                        transaction.Commit();
                        msg = "OK";
                    } catch (Exception e) {
                        transaction.Rollback();
                        msg = e.Message;
                    }
                }
            }

            return msg;
        }

        /// <summary>
        /// Lists every line of one return, joined with client, return type, user and article data;
        /// an inner join without a match drops the row. It always returns a non-null table, a new
        /// empty one named tbl_DevolucionesComercial_cab when the query yields null or no rows, so
        /// callers need only check Rows.Count.
        /// </summary>
        public DataTable ConsultaImpresion(int numeroDevolucion) {
                string sql =$@"
                             select distinct 
                              cab.dev_numero_devolucion,cab.dev_serie_devolucion , cab.dev_fecha_devolucion, cab.dev_numero_idcliente, upper(cli.nombre_razon) as nombre_razon
                              , upper(nombre_comercial) as nombre_comercial, upper(tp.descripcion) as tipo, (us.[Nombre] + ' ' + us.[Apellido]) as vendedor
                              , ded_serie_factura, det.ded_codigo_producto, ar.descripcion, ded_entero as caja, ded_unidad as fraccion, ded_lote, ded_fecha_expiracion, cab.dev_estado
                              FROM [com].[tbl_DevolucionesComercial_cab] cab(nolock)
                              inner join [com].[tbl_DevolucionesComercial_det] det(nolock) on cab.dev_numero_devolucion = det.dev_numero_devolucion
                              inner join tbl_clientes cli(nolock) on cli.numero_idcliente = cab.dev_numero_idcliente
                              inner join tbl_tipodevclientes tp(nolock) on tp.tipo = cab.dev_tipo 
                              inner join [EasySeguridad].dbo.usuarios us(nolock) on us.nombrecorto = dev_usuario
                              inner join tbl_articulos ar(nolock) on ar.codigo = ded_codigo_producto
                              where cab.dev_numero_devolucion = {numeroDevolucion } ORDER BY dev_serie_devolucion";
                DataTable dt = EjecturaSQL(sql, "tbl_DevolucionesComercial_cab");

            if (dt == null) {
                dt = new DataTable("tbl_DevolucionesComercial_cab");
                return dt;
            }
                if (dt.Rows.Count > 0) {
                    return dt;
                } else {
                    dt = new DataTable("tbl_DevolucionesComercial_cab");
                    return dt;
                }
            }     

            public DataTable ConsultaImpresiones(string numeroDevoluciones) {
                string[] numeros = numeroDevoluciones.Split(',');
                string sql =$@"
                             select distinct
                              cab.dev_padre
                              ,cab.dev_numero_devolucion,cab.dev_serie_devolucion , cab.dev_fecha_devolucion, cab.dev_numero_idcliente, upper(cli.nombre_razon) as nombre_razon
                              , upper(nombre_comercial) as nombre_comercial, upper(tp.descripcion) as tipo, (us.[Nombre] + ' ' + us.[Apellido]) as vendedor
                              , ded_serie_factura, det.ded_codigo_producto, ar.descripcion, ded_entero as caja, ded_unidad as fraccion, ded_lote, ded_fecha_expiracion, cab.dev_estado
                              FROM [com].[tbl_DevolucionesComercial_cab] cab(nolock)
                              inner join [com].[tbl_DevolucionesComercial_det] det(nolock) on cab.dev_numero_devolucion = det.dev_numero_devolucion
                              inner join tbl_clientes cli(nolock) on cli.numero_idcliente = cab.dev_numero_idcliente
                              inner join tbl_tipodevclientes tp(nolock) on tp.tipo = cab.dev_tipo 
                              inner join [EasySeguridad].dbo.usuarios us(nolock) on us.nombrecorto = dev_usuario
                              inner join tbl_articulos ar(nolock) on ar.codigo = ded_codigo_producto
                              where cab.dev_numero_devolucion in ({string.Join(",", numeros.Select((n, i) => "@n" + i))}) ORDER BY dev_serie_devolucion";
                DataTable dt = EjecutarConsultaParametrizada(sql, "tbl_DevolucionesComercial_cab", numeros.Select((n, i) => new SqlParameter("@n" + i, n.Trim())).ToArray());
    
            // Null and empty results both become a new empty table with the same name.
            if (dt == null) {
                dt = new DataTable("tbl_DevolucionesComercial_cab");
                return dt;
            }
                if (dt.Rows.Count > 0) {
                    return dt;
                } else {
                    dt = new DataTable("tbl_DevolucionesComercial_cab");
                    return dt;
                }
            }   

        /// <summary>
        /// Returns the header row with its amounts cast to decimal(10,2) and the user's full name
        /// as VENDEDOR_NOMBRE; ReportePDF reads VENDEDOR_NOMBRE and dev_usuario from the first row.
        /// The number is compared as quoted text.
        /// </summary>
        public DataTable obtenerDevolucionCabecera(string idDevolucion)
        {
            string sql = $@"
            select dev_numero_devolucion, cab.dev_serie_devolucion NUMERO_DEVOLUCION, cab.dev_numero_idcliente IDCLIENTE, cli.nombre_razon RAZON_SOCIAL
            , cab.dev_fecha_devolucion FECHA_DEVOLUCION, (us.nombre + ' ' + us.apellido) VENDEDOR_NOMBRE
            ,cast(cab.dev_total as decimal(10,2)) as TOTAL 
            ,cab.dev_usuario, cast(cab.dev_descuento as decimal(10,2)) as dev_descuento
            ,cast(cab.dev_tarifa_12 as decimal(10,2)) dev_tarifa_12 
            ,cast(cab.dev_tarifa_0 as decimal(10,2)) dev_tarifa_0
            ,cast(cab.dev_iva as decimal(10,2)) dev_iva
            ,cast(cab.dev_subtotal as decimal(10,2)) dev_subtotal
            ,cast(cab.dev_total as decimal(10,2)) dev_total
            FROM [EasygestionEmpresarial].com.[tbl_DevolucionesComercial_cab] cab(nolock)
            inner join [EasygestionEmpresarial].dbo.tbl_clientes cli on cli.numero_idcliente=cab.dev_numero_idcliente
            inner join [EasySeguridad].dbo.usuarios us(nolock) on us.nombrecorto = dev_usuario
            where cab.dev_numero_devolucion = '{EscaparTextoSql(idDevolucion)}'";
            DataTable dt = EjecturaSQL(sql, "tbl_DevolucionesComercial_cab");

            return dt;
        }     
        
        public DataTable obtenerDevolucionesCabecera(string desde, string hasta, string sqlEstado)
        {
            // The string hasta gets 23:59:59 appended so the last day counts up to its final
            // second. sqlEstado is appended verbatim after the range, so it must be empty or a
            // complete condition beginning with and. NOTA CREDITO and GUIA show NA when there is
            // no matching partida or guide, and a return matched by several partidas appears once
            // per match.
            string sql = $@"
            select dev_padre, cab.dev_serie_devolucion NUMERO_DEVOLUCION, cab.dev_numero_idcliente IDCLIENTE, cli.nombre_razon RAZON_SOCIAL
            , cab.dev_fecha_devolucion FECHA_DEVOLUCION, (us.nombre + ' ' + us.apellido) VENDEDOR, cast(cab.dev_total as decimal(10,2)) as TOTAL 
            , upper(cab.dev_estado) as ESTADO
            , case when depar.dep_nro_documento is null then 'NA' else depar.dep_nro_documento end as 'NOTA CREDITO'
            , case when cab.dev_guia is null then 'NA' else cab.dev_guia end as 'GUIA'
            FROM [EasygestionEmpresarial].com.[tbl_DevolucionesComercial_cab] cab(nolock)
            inner join [EasygestionEmpresarial].dbo.tbl_clientes cli on cli.numero_idcliente=cab.dev_numero_idcliente
            inner join [EasySeguridad].dbo.usuarios us(nolock) on us.nombrecorto = dev_usuario
            left join [ITE_IntegradorSap].[conta].[tbl_DeudoresPartidas] depar on  CONVERT(nvarchar, cab.dev_numero_devolucion) = CONVERT(nvarchar, depar.dep_nc_devolucion) --int = varchar
            where dev_fecha_devolucion between '{EscaparTextoSql(desde)}' and '{EscaparTextoSql(hasta)} 23:59:59' {sqlEstado}";
            DataTable dt = EjecturaSQL(sql, "tbl_DevolucionesComercial_cab");

            return dt;
        }           
                
        /// <summary>
        /// Returns one row per distinct line, repeating the header fields on every row. DIRECCION
        /// and FECHA_FAC are always empty, and ENTEROS, BONIFICACION and CANTIDAD are always 0.
        /// Inner joins to articles, units, cause type and client drop lines that have no match.
        /// </summary>
        public DataTable obtenerDevolucionesDetalles(string iddevolucion)
            {
                string sql = $@"
            SELECT distinct
            '' DIRECCION, cli.nombre_razon NOMBRE, cab.dev_numero_idcliente RUC,'' FECHA_FAC, CONVERT(varchar,cab.dev_fecha_devolucion,111) FECHA_DEV, cab.dev_estado ESTADO, cab.dev_tipo DEV_TIPO, tc.descripcion MOTIVO, UPPER(dev_usuario) DEV_USUARIO
            ,cab.dev_serie_devolucion DEV_serie_DEVOLUCION,det.ded_serie_factura SERIE_FACTURA, det.ded_codigo_producto CODIGO
            ,a.descripcion DESCRIPCION, det.ded_entero ENTERO_DEV, det.ded_unidad UNIDAD_DEV
            ,0 as ENTEROS
            , det.ded_lote LOTE
            ,0 as BONIFICACION
			,0 as CANTIDAD
            , det.ded_precio_venta PRECIO, cast(det.ded_descuento as decimal(10,2))  DESCUENTO, cast(det.ded_total as decimal(10,2)) PRECIO_TOTAL, a.valor_POS VALOR_POS  
            , cast(cab.dev_tarifa_12 as decimal(10,2)) TARIFA12, cast(cab.dev_tarifa_0 as decimal(10,2)) TARIFA0, cast(cab.dev_iva as decimal(10,2)) IVA, cast(cab.dev_subtotal as decimal(10,2)) SUBTOTAL, cast(cab.dev_total as decimal(10,2)) TOTAL
            , u.abreviatura AS UME, CONVERT(varchar,ded_fecha_expiracion,111) AS ded_fecha_expiracion
            from 
            [EasygestionEmpresarial].com.[tbl_DevolucionesComercial_cab] cab(nolock)
            inner join [EasygestionEmpresarial].[com].[tbl_DevolucionesComercial_det] det(nolock) on cab.dev_numero_devolucion = det.dev_numero_devolucion
            inner join [EasygestionEmpresarial].dbo.tbl_articulos a (nolock) on a.codigo = det.ded_codigo_producto
            INNER JOIN dbo.tbl_unidadmedida u WITH(nolock) ON a.unidad_distribucion = u.idunidadmedida
           
            inner join [EasygestionEmpresarial].dbo.tbl_tipocausa tc(nolock) on cab.dev_causa = tc.tipo_causa
            inner join [EasygestionEmpresarial].dbo.tbl_clientes cli on cli.numero_idcliente=cab.dev_numero_idcliente
            --inner join [EasygestionEmpresarial].[dbo].[tbl_direcciones] dir on dir.[id_direccion] = mf.direccion and dir.[numero_idcliente] = mf.numero_idcliente 
            where cab.dev_numero_devolucion = '{EscaparTextoSql(iddevolucion)}'";
                DataTable dt = EjecturaSQL(sql, "tbl_DevolucionesComercial_det");

                return dt;
            }

            /// <summary>
            /// Turns the input lines into one saved return per invoice series. It returns the new
            /// return numbers joined by a dash, for example 123-124, or the exception message if
            /// saving fails. Each line's stored price, discount and total are recomputed from
            /// precio_total, cant, bon, descuento, valor_pos and iva, so the input values for those
            /// fields only need to parse.
            /// </summary>
            public string GuardarDevolucion(DataTable det, string usuario, string numeroIdcliente, decimal total, decimal subtotal,decimal descuento, decimal tarifa12, decimal tarifa0, decimal iva,string tipo, string causa, string estado, string guia) {

                // Every header series starts with this prefix, and the saved identity is appended
                // later; for example, user ABC gives abc-001- and then abc-001-000000123. A null
                // usuario throws here.
                string pseudoSerie = usuario.ToLower() + "-001-";
                DateTime fechaInicial = Convert.ToDateTime("1990-01-01");

                List<tbl_DevolucionesComercial_det> detalles = new List<tbl_DevolucionesComercial_det>();

            // Lines are built in row order, so position i in detalles is row i of det; the pricing
            // loop relies on this to find each line's source row.
            for (int i = 0; i < det.Rows.Count; i++) {

                    var tblDevolucionesComercialDet = new tbl_DevolucionesComercial_det();
                    tblDevolucionesComercialDet.ded_codigo_producto = det.Rows[i]["codigo_producto"].ToString();
                    // Discount, sale price and total must parse as decimals here, although the
                    // pricing loop overwrites them.
                    tblDevolucionesComercialDet.ded_descuento = Convert.ToDecimal(det.Rows[i]["ded_descuento"].ToString());
                    tblDevolucionesComercialDet.ded_entero = Convert.ToInt32(det.Rows[i]["entero_dev"].ToString());
                    tblDevolucionesComercialDet.ded_estado = det.Rows[i]["verificacion"].ToString();
                    // Empty text, which includes DBNull because its ToString is empty, stores
                    // fechaInicial instead of a converted date.
                    tblDevolucionesComercialDet.ded_fecha_expiracion = det.Rows[i]["fecha_expiracion"].ToString() == "" ? fechaInicial : Convert.ToDateTime(det.Rows[i]["fecha_expiracion"]);
                    tblDevolucionesComercialDet.ded_fecha_registro = DateTime.Now;
                    tblDevolucionesComercialDet.ded_lote = det.Rows[i]["lote"].ToString();
                    tblDevolucionesComercialDet.ded_numero_detalle = i + 1;
                    tblDevolucionesComercialDet.ded_precio_venta = Convert.ToDecimal(det.Rows[i]["ded_precio_venta"].ToString());
                    tblDevolucionesComercialDet.ded_serie_factura = det.Rows[i]["serie_factura"].ToString();
                    tblDevolucionesComercialDet.ded_total = Convert.ToDecimal(det.Rows[i]["ded_total"].ToString());
                    tblDevolucionesComercialDet.ded_unidad = Convert.ToInt32(det.Rows[i]["unidad_dev"].ToString());
                    tblDevolucionesComercialDet.ded_valido = det.Rows[i]["valido"].ToString();
                    detalles.Add(tblDevolucionesComercialDet);

            }

                // Each invoice series becomes a separate header; keys are never null because the
                // series comes from ToString.
                var grouping = detalles.GroupBy(o => o.ded_serie_factura).ToDictionary(g => g.Key, g => g.ToList());
                var devoluciones =new List<tbl_DevolucionesComercial_cab>();         
           

            foreach (KeyValuePair<string, List<tbl_DevolucionesComercial_det>> factura in grouping)
            {
                // These totals restart for each invoice group, so every header gets only its own
                // lines' amounts.
                decimal subtotalLocal = 0;
                decimal descuentoLocal = 0;
                decimal tarifa12Local = 0;
                decimal tarifa0Local = 0;
                decimal ivaLocal = 0;
                decimal precioDevolucion = 0;
                decimal precioDevolucionFinal = 0;
                decimal descuentoDevolucionFinal= 0;
                    for (int i = 0; i < factura.Value.Count; i++)
                    {
                        // IndexOf gives the line's position in detalles, which equals its row in
                        // det.
                        DataRow fila = det.Rows[detalles.IndexOf(factura.Value.ElementAt(i))];

                        decimal valor_pos = Convert.ToDecimal(fila["valor_pos"].ToString());
                        // The unit price is the line total divided by sold plus bonus units,
                        // rounded to 4 places. For example, precio_total 120 with cant 10 and bon
                        // 2 gives 10.0000; 3 whole units returned give 30, 5 loose units with
                        // valor_pos 10 give 5 × 10 / 10 = 5, and the subtotal grows by 35. cant +
                        // bon and valor_pos must be nonzero: a zero throws DivideByZeroException
                        // outside the try, and the exception reaches the caller.
                        decimal precioUnidad = Math.Round( Convert.ToDecimal(fila["precio_total"].ToString()) / (Convert.ToDecimal(fila["cant"].ToString()) + Convert.ToDecimal(fila["bon"].ToString())),4);
                        decimal precioXenterosDev = Convert.ToDecimal(fila["entero_dev"].ToString()) * precioUnidad;
                        decimal precioXunidadesDev = Convert.ToDecimal(fila["unidad_dev"].ToString()) * (precioUnidad / valor_pos);
                        subtotalLocal = subtotalLocal + Math.Round(precioXenterosDev,4) + Math.Round(precioXunidadesDev,4);
                        //--------------------



                        decimal descuentoPromedio = Convert.ToDecimal(fila["descuento"].ToString()) / (Convert.ToDecimal(fila["cant"].ToString()) + Convert.ToDecimal(fila["bon"].ToString()));
                        // The unrounded per-unit discount spreads the row's discount over sold
                        // plus bonus units. With descuento 24 over 12 units it is 2, so 3 wholes
                        // give 6 and 5 loose units give 5 × 2 / 10 = 1, adding 7 to
                        // descuentoLocal.
                        decimal descuentoEnterDev = Convert.ToDecimal(fila["entero_dev"].ToString()) * descuentoPromedio;
                        decimal descuentoUnidadesDev = Convert.ToDecimal(fila["unidad_dev"].ToString()) * (descuentoPromedio / valor_pos);
                        descuentoLocal = descuentoLocal + Math.Round((descuentoEnterDev + descuentoUnidadesDev), 4);
                        //---------------------




                        decimal bpromedio = 0;
                        decimal pTotalDev = 0;
                        decimal pTotalDettalle = 0;
                        // fecha_factura must convert to a date; dropping the time makes the rate
                        // cutoff compare by calendar day.
                        DateTime fechaFactura = Convert.ToDateTime(fila["fecha_factura"]);
                        fechaFactura =  new DateTime(fechaFactura.Year, fechaFactura.Month, fechaFactura.Day);

                        // Only an iva column reading exactly 0 goes to the zero-rate base, and any
                        // other text goes to the taxed base. With the numbers above, the net 35 −
                        // 7 = 28 is added to tarifa0Local and kept in bpromedio.
                        if (fila["iva"].ToString() == "0")
                        {
                            tarifa0Local = tarifa0Local + Math.Round(precioXenterosDev - descuentoEnterDev + precioXunidadesDev - descuentoUnidadesDev,4);
                            bpromedio = precioXenterosDev - descuentoEnterDev + precioXunidadesDev - descuentoUnidadesDev;
                        }
                        else 
                        {
                            // Taxed lines use Cte.iva2024 from the cutoff day on and Cte.iva2023
                            // before it. Each line's tax is rounded to 4 places before summing, so
                            // net 28 at 0.15 gives 4.2000.
                            if (fechaFactura >= Convert.ToDateTime("2024/04/01")) {
                                pTotalDev = precioXenterosDev - descuentoEnterDev + precioXunidadesDev - descuentoUnidadesDev;
                                tarifa12Local = tarifa12Local + Math.Round(pTotalDev,4);
                                pTotalDettalle = Math.Round(pTotalDev * Convert.ToDecimal(Cte.iva2024),4);
                                ivaLocal = ivaLocal +  pTotalDettalle;
                            } else { 
                                pTotalDev = precioXenterosDev - descuentoEnterDev + precioXunidadesDev - descuentoUnidadesDev;
                                tarifa12Local = tarifa12Local + Math.Round(pTotalDev, 4);
                                pTotalDettalle = Math.Round(pTotalDev * Convert.ToDecimal(Cte.iva2023), 4);
                                ivaLocal = ivaLocal +  pTotalDettalle;
                        }
                        }

                        // Per line, only one of bpromedio and pTotalDev is nonzero, so ded_total
                        // is the net for zero-rate lines and net plus tax for taxed ones: 28 or 28
                        // + 4.2 = 32.2. ded_precio_venta becomes the unit price, and ded_descuento
                        // the unrounded discount.
                        precioDevolucion = precioUnidad;
                        descuentoDevolucionFinal = descuentoEnterDev + descuentoUnidadesDev;
                        precioDevolucionFinal = Math.Round(bpromedio + pTotalDev + pTotalDettalle, 4);
                        factura.Value.ElementAt(i).ded_total = precioDevolucionFinal;
                        factura.Value.ElementAt(i).ded_descuento = descuentoDevolucionFinal;
                        factura.Value.ElementAt(i).ded_precio_venta = precioDevolucion;
                    }

               
                // dev_total is the zero-rate base plus the taxed base plus tax, because both bases
                // already subtract the discount; dev_subtotal holds the gross amount before
                // discount. The series here is still only the prefix.
                tbl_DevolucionesComercial_cab devolucion = new tbl_DevolucionesComercial_cab
                    {
                        dev_usuario = usuario,
                        dev_numero_idcliente = numeroIdcliente,
                        dev_fecha_devolucion = DateTime.Now,
                        dev_total = tarifa0Local + tarifa12Local + ivaLocal,
                        dev_serie_devolucion = pseudoSerie,
                        dev_subtotal = subtotalLocal,
                        dev_descuento = descuentoLocal,
                        dev_tarifa_12 = tarifa12Local,
                        dev_tarifa_0 = tarifa0Local,
                        dev_iva = ivaLocal,
                        dev_tipo = tipo,
                        dev_causa = causa,
                        dev_estado = estado,
                        dev_guia = guia
                    };

                    devolucion.tbl_DevolucionesComercial_det = factura.Value;
                devoluciones.Add(devolucion);
            }

            var lstDevoluciones = new List<string>();
                int numeroDevolucion;
                // One transaction covers all headers, so a failure on any save rolls back every
                // header and line from this call and returns the exception message instead of
                // numbers.
                using (var db = new EF.Model1())
                {
                    using (var dbTransaction = db.Database.BeginTransaction())
                    {
                        try
                        {
                            numeroDevolucion = 0;
                            foreach (var devolucion in devoluciones) {
                                db.tbl_DevolucionesComercial_cab.Add(devolucion);
                                // This first save inserts the header and its lines so the identity
                                // dev_numero_devolucion is known; the series and dev_padre derived
                                // from it are written by the second save.
                                db.SaveChanges();

                                // The identity is padded to 9 digits, so number 123 gives the
                                // prefix plus 000000123.
                                devolucion.dev_serie_devolucion = devolucion.dev_serie_devolucion + devolucion.dev_numero_devolucion.ToString("D9");
                                // The first header's number becomes dev_padre of every header from
                                // this call, including itself, which ties together returns split
                                // by invoice.
                                if (numeroDevolucion == 0)
                                    numeroDevolucion = devolucion.dev_numero_devolucion;

                                devolucion.dev_padre = numeroDevolucion;
                                lstDevoluciones.Add(devolucion.dev_numero_devolucion.ToString());

                                db.SaveChanges();
                            }

                            dbTransaction.Commit();
                        }
                        catch (Exception e)
                        {
                            dbTransaction.Rollback();
                            return e.Message;
                        }
                    }
                }
                // On success, the numbers are joined in save order.
                string devoluciones_realizadas = string.Join("-", lstDevoluciones);

                return devoluciones_realizadas;
            }

            /// <summary>
            /// Returns all payment receipt rows of one user, matched as quoted text.
            /// </summary>
            public DataTable RecibosDeCobro(string usuario)
            {
                string sql = $@"SELECT * FROM [EasygestionEmpresarial].[dbo].com_tbl_RegistroReciboPago(nolock) where rrp_usuario = '{EscaparTextoSql(usuario)}'";
                DataTable dt = EjecturaSQL(sql, "com_tbl_RegistroReciboPago");
                return dt;
            }

        /// <summary>
        /// Lists a user's active receipts with one row per receipt sequence, giving the latest
        /// registration date and VALOR TOTAL as half the sum of rrp_valor_acobrar formatted as N2
        /// text.
        /// </summary>
        public DataTable RecibosDeCobroFiltros(string usuario, string fechaInicio, string fechaFin)
        {
                string sql = $@"
            select 
            RRP_SECUENCIAL AS [N. RC] , MAX(rrp_fecha_registro) AS [FECHA], RRP_RUC_CLIENTE AS [RUC], cli.nombre_razon as [RAZÓN SOCIAL],
            cli.nombre_comercial as [NOMBRE COMERCIAL],
            format(sum(rrp_valor_acobrar/2), 'N2') as [VALOR TOTAL]
            FROM [EasygestionEmpresarial].[dbo].com_tbl_RegistroReciboPago rrp(nolock)
            inner join [EasygestionEmpresarial].[dbo].[tbl_clientes] cli(nolock) on rrp.RRP_RUC_CLIENTE = cli.numero_idcliente
            where rrp_usuario = '{EscaparTextoSql(usuario)}' and rrp_estado_secuencial = 'ACTIVO' 
                ";
            // The date range applies only when fechaInicio is non-empty; fechaFin is then used as
            // given, and both bounds are inclusive.
            if (!string.IsNullOrEmpty(fechaInicio))
                {
                    sql = sql + $@" and [rrp_fecha_registro] >= '{EscaparTextoSql(fechaInicio)}' and [rrp_fecha_registro] <= '{EscaparTextoSql(fechaFin)}' ";
                }
                // GROUP BY and ORDER BY go after the optional filter because SQL requires them to
                // follow the WHERE conditions; the newest sequence comes first.
                sql += " group by RRP_SECUENCIAL, RRP_RUC_CLIENTE, cli.nombre_razon, cli.nombre_comercial order by RRP_SECUENCIAL desc";
                DataTable dt = EjecturaSQL(sql, "com_tbl_RegistroReciboPago");
                return dt;
            }


            /// <summary>
            /// Reads porcentaje from the tbl_IVA row with codigo 2, returning 0 when the query
            /// gives null or no rows.
            /// </summary>
            public decimal Iva()
            {
                string sql = $@" SELECT porcentaje FROM [EasygestionEmpresarial].[dbo].[tbl_IVA] where codigo = 2";
                DataTable dt = EjecturaSQL(sql, "tbl_IVA");
                if (dt == null || dt.Rows.Count == 0) return 0;
                else return Convert.ToDecimal(dt.Rows[0]["porcentaje"].ToString());
            }
        }
    /// <summary>
    /// Holds the rates GuardarDevolucion applies to taxed lines after converting them to decimal:
    /// iva2024 from the cutoff day on, iva2023 before it.
    /// </summary>
    public static class Cte {
        public const double iva2024 = 0.15;
        public const double iva2023 = 0.12;
    }
}
