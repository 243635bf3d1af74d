/*
 * Validates a sales order that arrives as a DataSet and saves it as header, detail and backorder
 * tables. grabarpedido reads the execution mode and reserves the next order number. It copies
 * client, header and line data into empty tables shaped by "top 0" queries. Each line passes
 * through ValidarStock, which uses the stock snapshot StockSAP builds once in SAP mode, and then
 * through the psychotropic, price, quantity and discount checks. Totals, order and client checks,
 * restricted products, the minimum amount and SAP credit and overdue invoices then set the order
 * state before the three tables are saved together. Every outcome is a string beginning "OK|" or
 * "Error|", with item problems listed between "{" markers.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.Entity;
using System.Data.SqlClient;

using System.Security.Cryptography;
using Registro_EventLog;
using LogicaDatos2.ServicioConectadoSAP;

#endregion

namespace LogicaDatos2
{
    public partial class cls_conexion
    {
		#region Funciones_Generales_Empresariales

        /// <summary>
        /// Returns "OK|..." with the saved state and the order number between "&gt;" marks, or
        /// "Error|..." with a reason. Expects ds to hold the order lines as its first table plus
        /// "tbl_clientes" and "pedido_detalle"; "pedidos_cab" and "pedido_detalle_backorder" are
        /// optional. Any exception, including a missing table or a failed conversion, ends in the
        /// outer catch and is returned as an error string.
        /// </summary>
        public string grabarpedido(DataSet ds, string direccion, string codvendedor, string observacionaut, string obsevacionfact, decimal IVA)
        { 
            string retornar;
            try
            {
                // The mode row decides between SAP stock and credit checks and the local path.
                // With no row, or any value other than "SAP", sap stays false.
                DataTable dt_datos = TipoEjecucion("COMERCIALDESCONECTADO");
                bool sap = false;
                bool errorconsultastock = false;
                if (dt_datos.Rows.Count > 0){
                    String tipoe = dt_datos.Rows[0]["eje_ejecucion"].ToString();
                    if (tipoe.Equals("SAP")) sap = true;
                }
                DataTable pedidos = ds.Tables[0].Copy();
                // The next order number is the highest stored number plus one, e.g. a max of 1523
                // gives 1524, or 1 on an empty table. int.Parse throws on a maximum beyond the int
                // range, and the outer catch reports that.
                DataTable dt_numero = EjecturaSQL("select isnull(max(convert(decimal(20,0),numero_ordenpedido)),0) from dbo.com_orden_pedidos (NOLOCK) ", "com_orden_pedidos");
                String numero_orden = dt_numero.Rows[0][0].ToString();
                numero_orden = (int.Parse(numero_orden) + 1).ToString();
                // "top 0" returns no rows, only the column layout, so NewRow yields a header row
                // that matches the target table's columns.
                DataTable cabecera_pedido = EjecturaSQL("SELECT top 0 numero_ordenpedido, convert(varchar, fecha_ingreso, 111) as fecha_ingreso,tipo_idcliente,numero_idcliente,id_direccion, codigo_vendedor, usuario_digitador, autorizador_comercial ,convert(varchar, fecha_autorizacion_com, 111) as fecha_autorizacion_com, autorizacion_financiera, convert(varchar, fecha_autorizacion_finan, 111) as fecha_autorizacion_finan ,observaciones_autorizacion, observaciones_factura, estado_pedido, estado_cierre ,aplica_prontopago, total, forma_pago,convert(varchar, fecha_aprobacion, 111) as fecha_aprobacion, subtotal, total_iva, descuentos,base_siniva, base_iva, ciudad,codigo_origen,convert(varchar, fecha_factura, 111) as fecha_factura, opd_codigo_oc FROM com_orden_pedidos with(nolock) ", "com_orden_pedidos");

                DataRow c_p = cabecera_pedido.NewRow();
                DateTime localDate = DateTime.Now;
                DataTable t_cliente = ds.Tables["tbl_clientes"].Copy();
                c_p["numero_ordenpedido"] = numero_orden;
                // The invariant culture keeps the "yyyy/MM/dd H:mm" text the same whatever the
                // machine's regional settings are.
                c_p["fecha_ingreso"] = localDate.ToString("yyyy/MM/dd H:mm", System.Globalization.CultureInfo.InvariantCulture);
                c_p["tipo_idcliente"] = t_cliente.Rows[0]["tipo_idcliente"];
                c_p["numero_idcliente"] = t_cliente.Rows[0]["numero_idcliente"];
                c_p["id_direccion"] = direccion;
                c_p["codigo_vendedor"] = t_cliente.Rows[0]["vendedor"];
                c_p["usuario_digitador"] = codvendedor;
                // The client's own order number is taken from the first row of the first table and
                // is later passed to validarpedido.
                c_p["opd_codigo_oc"] = pedidos.Rows[0]["numero_pedido"];
                // The origin code comes from the first "pedidos_cab" row when that table and its
                // "origen_pedido" column exist. Otherwise it falls back to 2.
                if (ds.Tables.Contains("pedidos_cab"))
                {
                    DataTable pedidos_cab = ds.Tables["pedidos_cab"];
                    if (pedidos_cab.Columns.Contains("origen_pedido"))
                    {
                        c_p["codigo_origen"] = pedidos_cab.Rows[0]["origen_pedido"];
                    }
                    else
                    {
                        c_p["codigo_origen"] = 2;
                    }
                }
                else{
                    c_p["codigo_origen"] = 2;
                }
                // Another empty schema query. It joins articles, warehouse '001' product data and
                // units, so the detail table also carries display columns (description, UME,
                // iva_letras, ubicacion) that are removed before saving.
                DataTable detalle_pedido = EjecturaSQL("SELECT top 0 [id_orden_pedido_detalle],[numero_ordenpedido],lleva_iva,[numero_item],dp.compania ,[codigo_articulo],dp.[codigo_barra],a.descripcion,[unidad_medida_existencia],dp.pvf ,dp.pvp,[cantidad_pedida],[cantidad_facturada],[cantidad_despachada],[bonificacion] ,[descuento_convertibilidad],[descuento_especial],[subtotal],[autorizacion],[es_premio],autorizacion, abreviatura as UME, CASE WHEN lleva_iva = 1 THEN 'S' ELSE 'N' END  AS 'iva_letras', total, bp.ubicacion_despacho as ubicacion FROM com_detalle_ordenpedido dp with(nolock) INNER JOIN dbo.tbl_articulos a with(nolock) ON dp.compania = a.Compania AND dp.codigo_articulo = a.codigo INNER JOIN tbl_bodegaproducto bp with(nolock) ON a.Compania = bp.Compania AND a.codigo = bp.codigo AND bp.idbodega='001' INNER JOIN dbo.tbl_unidadmedida u with(nolock) ON a.unidad_distribucion = u.idunidadmedida order by numero_item", "com_detalle_ordenpedido");

                DataTable detalle_backorder = EjecturaSQL("SELECT TOP 0 * FROM dbo.com_articulos_sin_stock WITH(NOLOCK)", "com_articulos_sin_stock");

                // Backorder rows sent by the client get sequence numbers 0, 1, 2… in arrival
                // order, type "BO" and the current user.
                if (ds.Tables.Contains("pedido_detalle_backorder"))
                {
                    int sec = 0;
                    DataTable backorderpedido = ds.Tables["pedido_detalle_backorder"].Copy();
                    foreach (System.Data.DataRow row in backorderpedido.Rows)
                    {
                        DataRow rowsinstock = detalle_backorder.NewRow();
                        rowsinstock["secuencia"] = sec;
                        rowsinstock["fecha"] = System.DateTime.Now.ToString("yyyy/MM/dd H:mm");
                        rowsinstock["codigo"] = row["codigo"];
                        rowsinstock["cantidad"] = row["cantidad"];
                        rowsinstock["bonificacion"] = row["bonificacion"];
                        rowsinstock["tipo"] = "BO";
                        rowsinstock["usuario"] = codvendedor;
                        detalle_backorder.Rows.Add(rowsinstock);
                        sec += 1;
                    }
                }

                DataTable Temp_detalle_pedido = ds.Tables["pedido_detalle"].Copy();
                int num_item = 1;
                String group_products = "";
                String errores_api = "";
                Boolean is_priv = true;
                List<String> pedido_detalle_temp = new List<String>();
                DataTable dtstock = null;
                I42Respuesta StockConectadoR = null;
                // In SAP mode, stock for all lines is fetched once before the loop. If the SAP
                // call fails, errorconsultastock is set and ValidarStock falls back to the locally
                // stored SAP stock column.
                if (sap)
                    dtstock = StockSAP(ds.Tables["pedido_detalle"], ref StockConectadoR, ref errorconsultastock);

                group_products = "";
                foreach (System.Data.DataRow row in Temp_detalle_pedido.Rows)
                {
                    // Anything other than "OK" skips the line and adds its message to errores_api.
                    // The order can still be saved with the remaining lines, and those messages
                    // are appended to the reply.
                    string validacionSAP = ValidarStock(row, sap, errorconsultastock, dtstock, StockConectadoR, ref detalle_backorder, codvendedor);
                    if (validacionSAP.Equals("OK"))
                    {
                        
                        // Convert.ToInt16 throws for quantities above 32767, which sends the whole
                        // order to the outer catch.
                        String psico = verificarpsicotropico(row["codigo"].ToString(), Convert.ToInt16(row["cantidad"]), Convert.ToInt16(row["bonificacion"]));
                        if (psico.Equals("OK"))
                        {
                            String ubicacion_bodega = ubicacion(row["codigo"].ToString());
                            // num_item counts only accepted lines, so item numbers stay
                            // consecutive (1, 2, 3…) even when lines are skipped.
                            DataRow fila_d = detalle_pedido.NewRow();
                            fila_d["numero_ordenpedido"] = numero_orden;
                            fila_d["numero_item"] = num_item;
                            fila_d["lleva_iva"] = row["iva"];
                            fila_d["compania"] = row["compania"];
                            fila_d["codigo_articulo"] = row["codigo"];
                            // Accepted article codes are collected here for the restricted-product
                            // check after the loop.
                            pedido_detalle_temp.Add(row["codigo"].ToString());
                            fila_d["codigo_barra"] = row["codigo_barra"];
                            // DataRow column lookup ignores case, so "DESCRIPCION" and "ume" fill
                            // the "descripcion" and "UME" columns of the query's schema.
                            fila_d["DESCRIPCION"] = row["DESCRIPCION"];
                            fila_d["unidad_medida_existencia"] = row["ume"];
                            fila_d["es_premio"] = "N";
                            fila_d["cantidad_facturada"] = 0;
                            fila_d["cantidad_despachada"] = 0;
                            fila_d["ume"] = row["ume"];
                            // The client's price is compared with the stored PVF. Quotes in the
                            // code are doubled so the literal stays intact.
                            DataTable productoBD = EjecturaSQL("SELECT codigo,PVF,PVP,PPP FROM dbo.tbl_articulos WITH(NOLOCK) WHERE codigo='" + row["codigo"].ToString().Replace("'", "''") + "'", "tbl_articulos");
                            if (productoBD != null && productoBD.Rows.Count > 0)
                            {
                                decimal pvfBD = Convert.ToDecimal(productoBD.Rows[0]["PVF"]);
                                decimal pvfAPP = Convert.ToDecimal(row["pvf"]);
                                // Up to 20% above the stored price is accepted. With a stored PVF
                                // of 10 the limit is 12, so 12.5 rejects the whole order, which
                                // the message blames on regional number settings.
                                if(pvfAPP > ((pvfBD * 20/100) + pvfBD))
                                {
                                    return "Error|Revise la configuración regional de su máquina de pedido, artículo: " + row["codigo"];
                                }
                            }else
                            {
                                // A code missing from tbl_articulos stops the order instead of
                                // skipping the line.
                                return "Error|Se puede consultar los valores del producto: " + row["codigo"] + "\nComuniquese con el Administrador del Sistema";
                            }
                            fila_d["pvf"] = row["pvf"];
                            fila_d["pvp"] = row["pvp"];
                            fila_d["descuento_especial"] = row["descuento2"];
                            // Zero or negative quantities reject the whole order rather than just
                            // this line.
                            if (row["cantidad"] == null || Convert.ToInt64(row["cantidad"]) <= 0)
                            { 
                                return "Error|La cantidad del producto " + row["DESCRIPCION"] + " (" + row["codigo"] + ") no puede ser menor o igual que cero(0).";
                            }
                            fila_d["cantidad_pedida"] = row["cantidad"];
                            fila_d["bonificacion"] = row["bonificacion"];
                            fila_d["descuento_convertibilidad"] = row["convertibilidad"];
                            if (row["descuento2"] != null) { 
                                // A special discount of 100% or more rejects the order; 99.99 is
                                // the highest value accepted.
                                if (Convert.ToDecimal(row["descuento2"]) > 99.99m)
                                {
                                    return "Error|El producto " + row["DESCRIPCION"] + " (" + row["codigo"] + ") no puede tener un descuento especial mayor al 99.99%";
                                }
                            }
                            fila_d["subtotal"] = row["subtotal"];
                            fila_d["total"] = row["total"];
                            fila_d["autorizacion"] = row["estado"];
                            // One line with state "AC" clears is_priv, which later skips the
                            // credit checks and puts the order in state "AC".
                            if (row["estado"].ToString().Equals("AC")) is_priv = false;
                            fila_d["ubicacion"] = ubicacion_bodega;
                            detalle_pedido.Rows.Add(fila_d);
                            num_item += 1;
                        }
                        else
                        {
                            // Psychotropic problems are collected separately because, unlike stock
                            // messages, they block saving even when other lines were accepted.
                            group_products += "	El artículo " + row["DESCRIPCION"] + " tiene la siguiente novedad: " + psico + "\n";
                        }
                    }
                    else
                    {
                        errores_api += "	El artículo " + row["DESCRIPCION"] + " tiene la siguiente novedad: " + validacionSAP + "\n";
                    }
                }
                // With no accepted lines, both groups of messages are returned so the user sees
                // why each line was dropped.
                if (detalle_pedido.Rows.Count == 0)
                {
                    String salida = "Error|El pedido no tiene detalle";
                    if (!errores_api.Equals(""))
                    {
                        salida += "\nErrores:\n{" + errores_api + "{";
                    }
                    if (!group_products.Equals(""))
                    {
                        salida += "\nErrores:\n{" + group_products + "{";
                    }
                    return salida;
                }
                if (!group_products.Equals(""))
                {
                    String salida = "Error|El pedido Tiene el siguiente error";
                    salida += "\nErrores:\n{" + group_products + "{";
                    return salida;
                }
                // The totals row supplies total, subtotal, ivatotal, descuentos, base0 and baseiva
                // for the header. IVA is passed through as the rate.
                DataTable totales_p = totales(detalle_pedido, IVA);
                c_p["total"] = totales_p.Rows[0]["total"];
                // Totals of 0.02 or less are refused, e.g. 0.02 fails and 0.03 passes.
                if (Convert.ToDecimal(c_p["total"]) <= .02m)
                {
                    return "Error|\nEl total del pedido debe ser mayor a 2 centavos.";
                }
                // validarpedido and validarcliente must each return exactly "OK". Any other text
                // becomes the error message.
                String mensa_v = validarpedido(c_p["total"].ToString(), c_p["usuario_digitador"].ToString(), t_cliente.Rows[0]["numero_idcliente"].ToString(), pedidos.Rows[0]["numero_pedido"].ToString());
                if (!mensa_v.Equals("OK"))
                {
                    string salida = "Error|\n" + mensa_v;
                    return salida;
                }
                mensa_v = validarcliente(t_cliente.Rows[0]["numero_idcliente"].ToString(), t_cliente.Rows[0]["tipo_idcliente"].ToString());
                if (!mensa_v.Equals("OK"))
                {
                    string salida = "Error|\n" + mensa_v;
                    return salida;
                }
                c_p["subtotal"] = totales_p.Rows[0]["subtotal"];
                c_p["total_iva"] = totales_p.Rows[0]["ivatotal"];
                c_p["descuentos"] = totales_p.Rows[0]["descuentos"];
                c_p["base_siniva"] = totales_p.Rows[0]["base0"];
                c_p["base_iva"] = totales_p.Rows[0]["baseiva"];
                c_p["ciudad"] = t_cliente.Rows[0]["cod_ciudad"];
                c_p["observaciones_autorizacion"] = observacionaut;
                c_p["observaciones_factura"] = obsevacionfact;
                // The client's minimum order amount defaults to 100 when its field is empty.
                decimal monto_m = 100;
                if (t_cliente.Rows[0]["venta_minima_pedido"].ToString() != "") monto_m = Convert.ToDecimal(t_cliente.Rows[0]["venta_minima_pedido"]);
                decimal total_p = Convert.ToDecimal(c_p["total"].ToString());
                // The restricted codes found among the accepted lines go to ProductosEstadoR,
                // whose comma-separated result drives the first state rule.
                String restringidos = VerificarRestringidos(pedido_detalle_temp);
                String estadoR = ProductosEstadoR(restringidos);
                // The state rules run in order: restricted products, then the minimum amount, then
                // credit. A non-empty restricted result skips every later rule even when no listed
                // code matches a line. In that case estado_pedido stays empty and the check before
                // saving returns the update message.
                if (estadoR != null && estadoR.Length > 0)
                {
                    foreach (String v in estadoR.Split(','))
                    {
                        foreach (System.Data.DataRow row2 in detalle_pedido.Rows)
                        {
                            // A listed code found among the saved lines sets state "AC".
                            if (row2 != null && row2["codigo_articulo"].Equals(v)) c_p["estado_pedido"] = "AC";
                        }

                    }
                }
                else if (total_p < monto_m)
                {
                    // Orders below the minimum, e.g. 80 against 100, get state "P" and skip the
                    // credit checks.
                    c_p["estado_pedido"] = "P";
                }else
                {
                    if (is_priv)
                    {
                        decimal cupos = 0;
                        decimal sumFacturasVencidas = 0;
                        if (sap)
                        {
                            try
                            {
                                String tipoId = t_cliente.Rows[0]["tipo_idcliente"].ToString();
                                String idcliente = t_cliente.Rows[0]["numero_idcliente"].ToString();
                                // The client's SAP number is looked up by identification number.
                                // With no row, Rows[0] throws, and the catch below leaves cupos at
                                // 0.
                                String sqlID = "Select [cct_codigo_sap] from [cli].[tbl_ClienteSAP] where cct_numero_id_cliente ='" + idcliente.Replace("'", "''") + "'";
                                DataTable ClienteIDSAP = EjecturaSQL(sqlID, "tbl_ClienteSAP");
                                string numerosap = ClienteIDSAP.Rows[0].ItemArray[0].ToString();

                                // Adds the totals of the client's orders not yet loaded into SAP
                                // and not free. The two parts cover two fixed date windows. The
                                // older window counts only states PD, P, AC, CR and DP and totals
                                // above 28, while the newer one excludes only state "N".
                                String sumTotal = "select sum(total) from ("
                                    + "SELECT ISNULL(SUM(total),0) as total "
                                    + " FROM dbo.com_orden_pedidos (nolock) WHERE tipo_idcliente='" + tipoId.Replace("'", "''")
                                    + "' and numero_idcliente='" + idcliente.Replace("'", "''")
                                    + "' AND estado_pedido <> 'N' and opd_cargado_sap is null "
                                    + "and(opd_es_gratuito is null or opd_es_gratuito = '' or opd_es_gratuito = 'N') "
                                     + " and fecha_ingreso > '2021-01-01' "
                                + "union all "
                                    + "SELECT ISNULL(SUM(total), 0) as total "
                                    + "FROM dbo.com_orden_pedidos(nolock) WHERE tipo_idcliente='" + tipoId.Replace("'", "''")
                                + "' and numero_idcliente='" + idcliente.Replace("'", "''")
                                + "' AND estado_pedido in ('PD','P','AC','CR','DP') and opd_cargado_sap is null "
                                 + " and(opd_es_gratuito is null or opd_es_gratuito = '' or opd_es_gratuito = 'N') "
                                     + "and fecha_ingreso < '2021-01-01' "
                                      + "and fecha_ingreso > '2020-01-01' "
                                + "AND TOTAL > 28 ) z";
                            DataTable cupos_table = EjecturaSQL(sumTotal, "tblClientes");
                            // The credit request names the client by its SAP number and sends
                            // fixed currency, segment, amount and dialog values.
                            ServicioConectadoSAP.I21Datos DataCupoCliente = new ServicioConectadoSAP.I21Datos()
                            {
                                Fecha = DateTime.Now.ToString("yyyy.MM.dd"),
                                Moneda = "USD",
                                Monto = 0,
                                MostrarDialogo = "X",
                                Segmento = "Z003",

                                InterlocutorComercial = numerosap,
                            };
                            double balance = 0;
                            // consultar cupos disponibles de cliente
                            using (ServicioConectadoSAP.ServicioConsumoSoapClient ws = new ServicioConectadoSAP.ServicioConsumoSoapClient())
                            {
                                ServicioConectadoSAP.I21Respuesta cupoSAP = ws.CupoCliente(DataCupoCliente);
                                // Available credit is the SAP credit balance minus the pending
                                // order total above. For example, a balance of 1000 with 300
                                // pending leaves 700.
                                balance = Convert.ToDouble(cupoSAP.Datos.SaldoCupo) - Convert.ToDouble(cupos_table.Rows[0].ItemArray.ElementAt(0).ToString());
                            }
                            cupos = Convert.ToDecimal(balance);
                            //consultar cuentas por cobrar vencidas.
                            ServicioConectadoSAP.I110Datos DataClientFacVencidas = new ServicioConectadoSAP.I110Datos()
                            {
                                PartAbiertasClientes = new List<ServicioConectadoSAP.PartAbiertasClientes>()
                                {
                                    new ServicioConectadoSAP.PartAbiertasClientes()
                                    {
                                        Sociedad = "1000",
                                        Cliente = numerosap,
                                        FechaClave=DateTime.Now.ToString("yyyy-MM-dd"),
                                    }
                                },
                            };
                            ServicioConectadoSAP.I110Respuesta i110Resp = null;
                            using (ServicioConectadoSAP.ServicioConsumoSoapClient gm = new ServicioConectadoSAP.ServicioConsumoSoapClient())
                            {
                                i110Resp = gm.GetConsfactnotcrednotdeb(DataClientFacVencidas);
                            }
                            // An open item counts as overdue when its document class is RV, DY or
                            // CD, it has no clearing document, its due date plus 10 days is
                            // already past, and its posting key is neither 14 nor 11. Only the
                            // number of such items feeds the decision below.
                            List<string> tipoDocs = new List<string> { "RV", "DY", "CD" };
                            var aux = i110Resp.PartAbiertasClientesResult.Where(a =>
                                        tipoDocs.Contains(a.ClaseDocumento) && a.DocumentoCompensacion == "" && Convert.ToDateTime(a.FechadeVencimiento).AddDays(10) < DateTime.Now && !a.ClavedeContabilizacion.Equals("14") && !a.ClavedeContabilizacion.Equals("11")).Select(a => new { Factura = a, Referencias = i110Resp.PartAbiertasClientesResult.Where(b => b.ReferenciaFactura == a.NDocumento).ToList() }).ToList();

                            sumFacturasVencidas = aux.Count();
                            }
                            catch (Exception)
                            {
                                // Any failure in the SAP queries leaves cupos at 0. Because the
                                // total already exceeds 0.02, the order then falls into "AF" for
                                // exceeding credit.
                                cupos = 0;
                            }
                        }
                        else
                        {
                            // Outside SAP mode this branch throws a bare exception, so the outer
                            // catch returns "Error|No grabo porque..." and nothing is saved.
                            throw new Exception();
                        }
                        // Exceeding credit is checked before overdue documents. For example, a
                        // total of 800 against 700 available gives "AF" with the credit note even
                        // if there are overdue invoices.
                        if (total_p > cupos)
                        {
                            c_p["estado_pedido"] = "AF";
                            c_p["autorizador_comercial"] = "Sistema";
                            c_p["fecha_autorizacion_com"] = DateTime.Now.ToString("yyyy/MM/dd H:mm", System.Globalization.CultureInfo.InvariantCulture);
                            c_p["observaciones_autorizacion"] = "SISTEMA: El total del pedido sobrepasa el crédito disponible para el Cliente";
                        }
                        else if (sumFacturasVencidas > 0)
                        {
                            c_p["estado_pedido"] = "AF";
                            c_p["autorizador_comercial"] = "Sistema";
                            c_p["fecha_autorizacion_com"] = DateTime.Now.ToString("yyyy/MM/dd H:mm", System.Globalization.CultureInfo.InvariantCulture);
                            c_p["observaciones_autorizacion"] = "SISTEMA: El Cliente tiene documentos vencidos";
                        }
                        else
                        {
                            // Only an order within credit and with no overdue items passes both
                            // approvals automatically, as state "PD", with the same current time
                            // in all three date fields.
                            c_p["estado_pedido"] = "PD";
                            c_p["autorizador_comercial"] = "Sistema";
                            c_p["autorizacion_financiera"] = "Sistema";
                            c_p["fecha_autorizacion_com"] = DateTime.Now.ToString("yyyy/MM/dd H:mm", System.Globalization.CultureInfo.InvariantCulture);
                            c_p["fecha_autorizacion_finan"] = DateTime.Now.ToString("yyyy/MM/dd H:mm", System.Globalization.CultureInfo.InvariantCulture);
                            c_p["fecha_aprobacion"] = DateTime.Now.ToString("yyyy/MM/dd H:mm", System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                    else
                    {
                        c_p["estado_pedido"] = "AC";
                    }
                }
                cabecera_pedido.Rows.Add(c_p);
                // The duplicate "autorizacion" in the detail query becomes a second column named
                // "autorizacion1" in the DataTable. It is removed together with the id, joined and
                // computed columns, leaving the columns written to the detail table.
                detalle_pedido.Columns.Remove("id_orden_pedido_detalle");
                detalle_pedido.Columns.Remove("descripcion");
                detalle_pedido.Columns.Remove("autorizacion1");
                detalle_pedido.Columns.Remove("UME");
                detalle_pedido.Columns.Remove("iva_letras");
                detalle_pedido.Columns.Remove("ubicacion");
                detalle_backorder.Columns.Remove("secuencia");
                // Keys are the order number for the header and item number plus order number for
                // the detail, so repeated item numbers in one order would be rejected when rows
                // are added.
                cabecera_pedido.PrimaryKey = new DataColumn[] { cabecera_pedido.Columns["numero_ordenpedido"] };
                detalle_pedido.PrimaryKey = new DataColumn[] {
                        detalle_pedido.Columns["numero_item"],
                        detalle_pedido.Columns["numero_ordenpedido"]
                    };
                // A separate connection with the same server, database and credentials performs
                // the combined save of the three tables, with one flag per table in the same
                // order.
                cls_conexion cnn = new cls_conexion(SERVER, database, USER, PASSWORD);
                DataSet guardarpedido = new DataSet();
                guardarpedido.Tables.Add(cabecera_pedido.Copy());
                guardarpedido.Tables.Add(detalle_pedido.Copy());
                guardarpedido.Tables.Add(detalle_backorder.Copy());
                String status_error = "ERROR|Por favor actualice el sistema antes de continuar.";
                foreach (DataRow c1 in cabecera_pedido.Copy().Rows)
                {
                    // DBNull.ToString() gives "", so a header that no state rule touched is caught
                    // here before anything is written.
                    if (c1["estado_pedido"].ToString().Equals("") || c1["estado_pedido"]==null)
                    {
                        return status_error;
                    }
                }
                // guardarvariastablas must return exactly "OK". Any other text is taken as its
                // error and included in the reply.
                String result = cnn.guardarvariastablas(guardarpedido.Copy(), new bool[] { true, true, true });
                if (result.Equals("OK"))
                {
                    // The success text puts the state after "estado" and the order number between
                    // ">" marks, followed by any skipped-line stock messages.
                    String salida = "OK|Pedido guardado en estado " + cabecera_pedido.Rows[0]["estado_pedido"] + " >" + cabecera_pedido.Rows[0]["numero_ordenpedido"] + ">";
                    if (!errores_api.Equals(""))
                    {
                        salida += "\nErrores:\n{" + errores_api + "{";
                    }
                    return salida;
                }
                else
                {
                    String salida = "Error|El pedido no se guardo" + "\nErrores:\n" + result;
                    if (!errores_api.Equals(""))
                    {
                        salida += "\nErrores2:\n{" + errores_api + "{";
                    }
                    return salida;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any step, including conversions, missing tables or columns and
                // the non-SAP throw, become an "Error|" reply with the exception message.
                retornar = "Error|No grabo porque\nErrores:\n" + ex.Message;
            }
            return retornar;
        }

        /// <summary>
        /// Asks SAP for live stock of every ordered code at store "7000", filling StockConectadoR,
        /// and sets errorconsultastock instead of throwing when the call fails. It then always
        /// reads the local article, warehouse and stored SAP stock rows for the same codes. These
        /// rows are keyed by ARTICULO so ValidarStock can find a code by lookup.
        /// </summary>
        private DataTable StockSAP(DataTable pedido_detalle, ref I42Respuesta StockConectadoR, ref bool errorconsultastock)
        {
            DataTable dtstock = null;
            List<string> codigos = new List<string>();
            foreach (System.Data.DataRow row in pedido_detalle.Rows)
            {
                codigos.Add(row["codigo"].ToString());
            }
            ArrayOfString TiendasSAP = new ArrayOfString
            {
                "7000"
            };
            ArrayOfString articulos = new ArrayOfString();
            articulos.AddRange(codigos);

            I42Datos DataStock = new I42Datos
            {
                Tiendas = TiendasSAP,
                Articulos = articulos,
                Almacen = "X"
            };

            try
            {
                using (ServicioConectadoSAP.ServicioConsumoSoapClient ws = new ServicioConectadoSAP.ServicioConsumoSoapClient())
                {

                    StockConectadoR = ws.StockInventarioOnLine(DataStock);
                }
            }
            catch (Exception ex)
            {
                // Only the flag is set. StockConectadoR keeps the value the caller passed, which
                // is null from grabarpedido.
                errorconsultastock = true;
            }
            string sql = @"select bp.min_existencias, bp.reservados, valor_pos , a.compania as COMPANIA,a.codigo as ARTICULO, a.descripcion as DESCRIPCION_ARTICULO,  
            abreviatura as UME, linea, a.clase, (CONVERT(int, (bp.existencias - isnull(bp.reservados, 0)) / valor_pos)) as Stock, pvp,pvf, cb.codigo_barra,  
            CASE WHEN iva = 1 THEN 'S' ELSE 'N' END AS 'iva_letras', bp.ubicacion_despacho as ubicacion,  a.com_convertibilidad, a.tiene_bonificacion, es_psicotropico, a.unidad_distribucion
            ,sp.bp_stock_actual as stock_actual_sap
            from tbl_articulos a  with(nolock)INNER JOIN dbo.tbl_unidadmedida u with(nolock)ON a.unidad_distribucion = u.idunidadmedida
            LEFT JOIN tbl_articulos_codigosbarra cb with(nolock) ON a.Compania = cb.Compania AND a.codigo = cb.codigo AND cb.es_principal = 'S' AND cb.es_caja = 'S'
            INNER JOIN tbl_bodegaproducto bp with(nolock) ON a.Compania = bp.Compania AND a.codigo = bp.codigo AND bp.idbodega = '001'
            left JOIN sap.tbl_StockSap sp with(nolock) ON sp.ss_item_id = a.codigo
            where status in('A', 'V', 'G') and a.compania = '002'
            AND sp.ss_almacen = '0001' AND sp.ss_tienda = '7000'                 
            and a.codigo in (";
            // Codes go into the IN list as quoted literals with inner quotes doubled. For codes A1
            // and B'2 the list reads 'A1','B''2'.
            sql += "'" + string.Join("','", codigos.Select(x => x.Replace("'", "''")).ToArray()) + "'";
            sql += ")";
            dtstock = EjecturaSQL(sql, "tbl_stockEasy");
            // Setting ARTICULO as the key throws if the query returns the same article twice, and
            // the caller's catch reports that.
            dtstock.PrimaryKey = new DataColumn[] { dtstock.Columns["ARTICULO"] };
            return dtstock;
        }

        /// <summary>
        /// Returns "OK" when the line can be ordered, or a message describing the problem. In SAP
        /// mode it uses the snapshot from StockSAP; otherwise it delegates to verificarstock. The
        /// backorder table is passed by reference to both stock checks.
        /// </summary>
        private string ValidarStock(DataRow row, bool sap, bool errorconsultastock, DataTable dtstock, I42Respuesta StockConectadoR, ref DataTable detalle_backorder, string codvendedor)
        {
            string validacionSAP = "";
            if (sap)
            {
                // Rows are matched by article code in the snapshot. When the SAP call failed, a
                // code missing from the snapshot makes foundRows[0] throw, and that ends in
                // grabarpedido's catch.
                DataRow[] foundRows = dtstock.Select("ARTICULO = '" + row["codigo"].ToString() + "'");
                if (errorconsultastock){
                        // Units available = (stock - reserved) / units per package - minimum, with
                        // integer division. For example, stock 120, reserved 20, package 10 and
                        // minimum 3 give 100 / 10 - 3 = 7.
                        int cant_validacion = (Convert.ToInt32(foundRows[0]["stock_actual_sap"]) - Convert.ToInt32(foundRows[0]["reservados"])) / Convert.ToInt32(foundRows[0]["valor_pos"]) - Convert.ToInt32(foundRows[0]["min_existencias"]);
                        int cantidad_pedida = Convert.ToInt16(row["cantidad"]);
                        int bonificacion_pedida = Convert.ToInt16(row["bonificacion"]);
                        validacionSAP = verificarstockSAP(foundRows[0]["ARTICULO"].ToString(), cantidad_pedida, bonificacion_pedida, ref detalle_backorder, codvendedor, cant_validacion, Convert.ToInt32(foundRows[0]["min_existencias"]), Convert.ToInt32(foundRows[0]["stock_actual_sap"]), Convert.ToInt32(foundRows[0]["reservados"]));
                }
                else{
                    // The live SAP result is searched for this code in warehouse "0001". A null
                    // match means SAP returned nothing for it.
                    InventarioAlmacen invSAP = StockConectadoR.InventarioAlmacenResultado.FirstOrDefault(x => x.ItemId.Equals(row["codigo"].ToString()) && x.Almacen.Equals("0001"));
                    // A code missing from the local snapshot is reported before the SAP result is
                    // considered.
                    if (foundRows.Count() == 0) validacionSAP = "	 no esta registrado en la bodega producto \n";
                    else if (invSAP != null){
                        // Same formula as above, with SAP's live StockActual in place of the
                        // stored stock column.
                        int cant_validacion = (Convert.ToInt32(invSAP.StockActual) - Convert.ToInt32(foundRows[0]["reservados"])) / Convert.ToInt32(foundRows[0]["valor_pos"]) - Convert.ToInt32(foundRows[0]["min_existencias"]);
                        int cantidad_pedida = Convert.ToInt16(row["cantidad"]);
                        int bonificacion_pedida = Convert.ToInt16(row["bonificacion"]);
                        validacionSAP = verificarstockSAP(invSAP.ItemId, cantidad_pedida, bonificacion_pedida, ref detalle_backorder, codvendedor, cant_validacion, Convert.ToInt32(foundRows[0]["min_existencias"]), Convert.ToInt32(invSAP.StockActual), Convert.ToInt32(foundRows[0]["reservados"]));
                    }
                    else validacionSAP += "	No se puede recuperar del servicio SAP \n";
                }

            }
            else{
                validacionSAP = verificarstock(row["codigo"].ToString(), Convert.ToInt16(row["cantidad"]), Convert.ToInt16(row["bonificacion"]), ref detalle_backorder, codvendedor);
            }
            return validacionSAP;
        }
    }

    #endregion
}
