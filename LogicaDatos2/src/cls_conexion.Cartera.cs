/*
 * Reads and updates inventory-count, receivables and payment-receipt data over the shared
 * connection objCon, and asks a SOAP service for a customer's open items. Most read methods go
 * through EjecutarConsultaParametrizada or EjecturaSQL and report failure as a null table, an
 * empty table or an empty list rather than an exception. The write methods open and close objCon
 * themselves, so objCon must be closed when they are called. The two service methods first look up
 * the customer's mapping row and send the same request; one returns the raw response, and the
 * other reshapes it into rows that use the columns of tbl_cxcobrar.
 */
using LogicaDatos2.ServicioConectadoSAP;
using Registro_EventLog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Sockets;

namespace LogicaDatos2
{
    public partial class cls_conexion
    {
        /// <summary>
        /// Closes a counting round for inventory cod inside one transaction. It updates the header,
        /// sets each article's detail state, and creates user assignments for the next round for
        /// articles marked RECONTEO. It returns "OK", or "ERROR: " plus the message after rolling
        /// back every statement.
        /// </summary>
        public string actualizarinventariototal(string cod, DataTable dtarticulos, string estado, string conteo, string usuarioconteo, DataTable dtusuariosconteo)
        {
            // Open runs before the try, so a failure to open the connection reaches the caller as
            // an exception, not as an "ERROR:" string.
            objCon.Open();
            SqlTransaction transaccion = objCon.BeginTransaction("sqlgrabaract");
            try
            {
                SqlCommand objCmd = new SqlCommand();
                objCmd.Transaction = transaccion;
                objCmd.Connection = objCon;
                // The header's conteo goes up by one on each call, even when dtarticulos has no
                // rows.
                objCmd.CommandText = "UPDATE dbo.PV_INVENTARIO_TOTAL SET estado=@estado,conteo=conteo+1 WHERE cod_inventario=@cod";
                objCmd.Parameters.AddWithValue("@estado", estado ?? "");
                objCmd.Parameters.AddWithValue("@cod", cod ?? "");
                objCmd.ExecuteNonQuery();
                int fila = 0;
                int cantidaduser = 0;
                // fila indexes the current row of dtusuariosconteo, and cantidaduser counts the
                // articles already given to that user. Both are used only when conteo is not "1".
                foreach (DataRow dr in dtarticulos.Rows)
                {
                    /// ACTUALIZO EL ESTADO DEL PRODUCTO
                    objCmd.Parameters.Clear();
                    // Parameters are cleared just above because the one command object is reused
                    // for every statement and every row. Without the clear, the names added in the
                    // previous iteration's branches would pile up.
                    objCmd.Parameters.AddWithValue("@cod", cod ?? "");
                    objCmd.Parameters.AddWithValue("@reconteo", dr["reconteo"].ToString());
                    objCmd.Parameters.AddWithValue("@codigo", dr["codigo"].ToString());
                    objCmd.CommandText = "UPDATE dbo.PV_INVENTARIO_TOTAL_DETALLE SET estado=@reconteo WHERE codigo=@codigo AND cod_inventario=@cod";
                    objCmd.ExecuteNonQuery();
                    // In the first round, recount assignments come from the users already assigned
                    // to the item. They do not come from dtusuariosconteo.
                    if (conteo.Equals("1"))
                    {
                        if (dr["reconteo"].ToString().Equals("RECONTEO"))
                        {
                            objCmd.Parameters.AddWithValue("@sucursal", dr["sucursal"].ToString());
                            objCmd.Parameters.AddWithValue("@oficina", dr["oficina"].ToString());
                            objCmd.Parameters.AddWithValue("@idbodega", dr["idbodega"].ToString());
                            // Copies each existing assignment row for this item as a new row with
                            // conteo 2, zero quantity, current timestamps and flag 'N'.
                            objCmd.CommandText = "INSERT PV_INVENTARIO_TOTAL_DETALLE_USUARIO SELECT cod_inventario,sucursal,  oficina,idbodega,codigo,usuario,2,0,GETDATE(),GETDATE(),'N' FROM dbo.PV_INVENTARIO_TOTAL_DETALLE_USUARIO with(nolock) WHERE cod_inventario=@cod AND sucursal=@sucursal AND oficina=@oficina AND idbodega=@idbodega AND codigo=@codigo";
                            // When the copy inserted nothing, no one was assigned yet, so one
                            // round-2 assignment for usuarioconteo is built from the detail row
                            // instead. @usuario is added only on this path.
                            if (objCmd.ExecuteNonQuery()==0){
                                objCmd.Parameters.AddWithValue("@usuario", usuarioconteo ?? "");
                                objCmd.CommandText = "INSERT PV_INVENTARIO_TOTAL_DETALLE_USUARIO SELECT cod_inventario,sucursal,  oficina,idbodega,codigo,@usuario,2,0,GETDATE(),GETDATE(),'N' FROM dbo.PV_INVENTARIO_TOTAL_DETALLE with(nolock) WHERE cod_inventario=@cod AND sucursal=@sucursal AND oficina=@oficina AND idbodega=@idbodega AND codigo=@codigo";
                                objCmd.ExecuteNonQuery();
                            }
                        }
                    }
                    else
                    {
                        // In later rounds the articles are spread over the users in
                        // dtusuariosconteo, and the new assignment carries round conteo+1.
                        if (dr["reconteo"].ToString().Equals("RECONTEO"))
                        {
                            objCmd.Parameters.AddWithValue("@sucursal", dr["sucursal"].ToString());
                            objCmd.Parameters.AddWithValue("@oficina", dr["oficina"].ToString());
                            objCmd.Parameters.AddWithValue("@idbodega", dr["idbodega"].ToString());
                            // dtusuariosconteo must have enough rows, and enough "cantidad" in
                            // total, to cover every RECONTEO article. If it runs out, Rows[fila]
                            // throws and the whole transaction rolls back.
                            objCmd.Parameters.AddWithValue("@usuario", dtusuariosconteo.Rows[fila]["usuario"].ToString());
                            objCmd.Parameters.AddWithValue("@conteo", conteo);
                            objCmd.CommandText = "INSERT PV_INVENTARIO_TOTAL_DETALLE_USUARIO SELECT cod_inventario,sucursal,  oficina,idbodega,codigo,@usuario,@conteo+1,0,GETDATE(),GETDATE(),'N' FROM dbo.PV_INVENTARIO_TOTAL_DETALLE with(nolock) WHERE cod_inventario=@cod AND sucursal=@sucursal AND oficina=@oficina AND idbodega=@idbodega AND codigo=@codigo";
                            objCmd.ExecuteNonQuery();
                            cantidaduser++;
                            // Each user takes "cantidad" consecutive RECONTEO articles before
                            // moving to the next row. Example: rows {A,2},{B,1} and three RECONTEO
                            // articles give A, A, B.
                            if(cantidaduser == Convert.ToInt16(dtusuariosconteo.Rows[fila]["cantidad"]))
                            {
                                fila++;
                                cantidaduser = 0;
                            }
                        }
                    }
                }
                // Nothing is saved until this commit. A failure on any statement before it ends in
                // the rollback below.
                transaccion.Commit();
                objCon.Close();
                return "OK";
            }
            catch (Exception ex)
            {
                transaccion.Rollback();
                objCon.Close();
                return "ERROR: " + ex.Message;
            }
        }

        /// <summary>
        /// Builds a WHERE clause that matches fila on each primary-key column of dt, joined with "
        /// and ". String and DateTime values go inside single quotes, and all other types are
        /// written as raw text.
        /// </summary>
        string Sentewhere(DataTable dt, DataRow fila)
        {
            string where = "";
            foreach (DataColumn d in dt.PrimaryKey)
            {
                // Example: keys id (Int32) = 5 and codigo (String) = A1 give "id= 5 and codigo=
                // 'A1'". A table with no primary key gives "".
                if (d.DataType.Name.Equals("String") || d.DataType.Name.Equals("DateTime"))
                {
                    if (where.Equals(""))
                        where = where + d.ColumnName + "= '" + fila[d.ColumnName].ToString() + "'";
                    else
                        where = where + " and " + d.ColumnName + "= '" + fila[d.ColumnName].ToString() + "'";
                }
                else
                {
                    if (where.Equals(""))
                        where = where + d.ColumnName + "= " + fila[d.ColumnName].ToString();
                    else
                        where = where + " and " + d.ColumnName + "= " + fila[d.ColumnName].ToString();
                }
            }
            return where;
        }

        /// <summary>
        /// Returns the customer's receivables that have estado 'P' and tipo_documento 'C', oldest
        /// first. Saldo is the placeholder 0.00 and Valor_acobrar is the placeholder '', for the
        /// caller to fill in.
        /// </summary>
        public DataTable CargarFacturasClientes(string id_cliente)
        {
            string consulta = "select serie_factura,FechaRegistro,valor_apagar,valor_pagado,0.00 as Saldo,'' as Valor_acobrar,numero_factura_origen from  tbl_cxcobrar WITH(NOLOCK) WHERE estado='P' and tipo_documento='C' AND numero_idcliente=@id_cliente  order by FechaRegistro";
            DataTable dt = EjecutarConsultaParametrizada(consulta, "tbl_cxcobrar", new SqlParameter("@id_cliente", id_cliente ?? ""));
            // A failed query and an empty result both become a new table with no columns. Callers
            // therefore cannot rely on column names when Rows.Count is 0.
            if (dt == null)
            {
                dt = new DataTable("tbl_cxcobrar");
                return dt;
            }
            else
                if (dt.Rows.Count > 0)
                return dt;
            else
            {
                dt = new DataTable("tbl_cxcobrar");
                return dt;
            }
        }

        /// <summary>
        /// Returns the service's raw response for the customer's open items. It returns null when
        /// no mapping row exists for idCliente.
        /// </summary>
        public I110Respuesta CargarFacturasClientesSAP2(string idCliente)
        {
            string consulta = "select * from [EasygestionEmpresarial].[cli].[tbl_ClienteSAP] where cct_numero_id_cliente = @id_cliente";
            DataTable dt = EjecutarConsultaParametrizada(consulta, "tbl_clientes", new SqlParameter("@id_cliente", idCliente ?? ""));
            if (dt == null || dt.Rows.Count == 0)
                return null;

            // The request holds one entry built from the first mapping row's cct_codigo_sap, the
            // fixed Sociedad value and today's date formatted yyyy-MM-dd.
            I110Datos data = new I110Datos
            {
                PartAbiertasClientes = new List<PartAbiertasClientes>() {
                        new PartAbiertasClientes
                        {
                            Sociedad = "1000",
                            Cliente =  dt.Rows[0]["cct_codigo_sap"].ToString(),
                            FechaClave = DateTime.Now.ToString("yyyy-MM-dd")
                        }
                    },
            };
            I110Respuesta i110Resp = null;
            using (ServicioConsumoSoapClient cliente = new ServicioConsumoSoapClient())
            {
                i110Resp = cliente.GetConsfactnotcrednotdeb(data);
            }

            return i110Resp;
        }

        /// <summary>
        /// Lists the distinct document numbers of ACTIVO receipt records paid by credit note and
        /// registered on or after the cutoff in the query.
        /// </summary>
        public List<string> NotasCreditoAlmacenadas()
        {
            string consulta = @"  SELECT distinct rrp_nro_documento
                                  FROM [EasygestionEmpresarial].[dbo].[com_tbl_RegistroReciboPago] (nolock) where [rrp_tipo_pago] = 'NOTA DE CRÉDITO'
                                  and rrp_fecha_registro >= '2022-01-01' and rrp_estado_secuencial = 'ACTIVO'";

            List<string> lista = new List<string>();
            DataTable dt;
            try
            {
                dt = EjecturaSQL(consulta, "com_tbl_recibos");
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Field<string> keeps NULL document numbers as null entries in the list.
                    var result = dt.AsEnumerable().Select(r => r.Field<string>("rrp_nro_documento")).ToList();
                    lista.AddRange(result);
                }
                return lista;
            }
            catch (Exception)
            {
                // Any exception gives back the list as it stands, which is empty unless the
                // failure came after AddRange.
                return lista;
            }
        }

        /// <summary>
        /// Sets the state and cancellation note of the receipt with the given secuencial. It
        /// returns "ok" on success, or the exception message when the open or the update fails.
        /// </summary>
        public string ActualizarEstadoReciboCobro(string estado, string secuencial, string observacion)
        {
            string consulta = @"update [dbo].[com_tbl_RegistroReciboPago] set rrp_estado_secuencial = @estado , rrp_observacion_anulacion = @observacion where rrp_secuencial = @secuencial";
            try
            {
                using (SqlCommand objCmd = new SqlCommand(consulta, objCon))
                {
                    objCmd.Parameters.AddWithValue("@estado", estado ?? "");
                    objCmd.Parameters.AddWithValue("@observacion", observacion ?? "");
                    objCmd.Parameters.AddWithValue("@secuencial", secuencial ?? "");
                    objCon.Open();
                    try
                    {
                        objCmd.ExecuteNonQuery();
                    }
                    finally
                    {
                        // The finally block closes the connection even when the update throws, so
                        // later calls can open it again.
                        objCon.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                return ex.Message ;
            }

            // "ok" does not mean a row matched: a secuencial that doesn't exist still updates zero
            // rows and returns "ok".
            return "ok";
        }

        /// <summary>
        /// Fetches one invoice's totals from tbl_maestrofact, first making sure the series number
        /// carries the "002F" prefix.
        /// </summary>
        public DataTable FacturaMatriz(string serieFactura)
        {
            string consulta = @"select Serie_Factura as seriefactura, subtotal, ValorIva as valoriva, totalfactura from tbl_maestrofact fact with(nolock) where Serie_Factura = @serie";
            string serie = "";
            // Example: "000123" becomes "002F000123", and "002F000123" stays as it is. The check
            // is Contains, so "002F" anywhere in the value also skips the prefix. A null argument
            // throws here, before the try.
            if (serieFactura.Contains("002F"))
                serie = serieFactura;
            else
                serie = "002F" + serieFactura;
            try
            {
                // The helper returns null, not an exception, when the query fails, so callers must
                // check for null.
                DataTable dt = EjecutarConsultaParametrizada(consulta, "tbl_NomenclaturaComercial", new SqlParameter("@serie", serie));
                return dt;

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns every nomenclature row with nom_estado 'Activa', or null if EjecturaSQL throws.
        /// </summary>
        public DataTable NomenclaturasComercial()
        {
            string consulta = $@"SELECT * FROM [com].[tbl_NomenclaturaComercial] n with(nolock) where nom_estado = 'Activa'";
            try
            {
                DataTable dt = EjecturaSQL(consulta, "tbl_NomenclaturaComercial");
                return dt;

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns all rows of the retentions table with no filter, or null if EjecturaSQL throws.
        /// </summary>
        public DataTable RetencionesComercial()
        {
            string consulta = $@"SELECT *  FROM com.tbl_RetencionesComercial b with(nolock) ";
            try
            {
                DataTable dt = EjecturaSQL(consulta, "tbl_RetencionesComercial");
                return dt;

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a bank-account list with the columns descripcion, numero and cuenta. The rows
        /// come from the fixed values below, not from the database.
        /// </summary>
        public DataTable Bancos()
        {
            // "top 0" brings back only the column layout. The WHERE and ORDER BY therefore have no
            // effect on the result.
            string consulta = $@"  select top 0 nombrecuenta as descripcion, numero, cuenta from  [EasyContabilidad].[dbo].[BCO_CUENTA] b with(nolock)
		where b.estado = 'A' and nombrecuenta <> '' order by descripcion
                          ";
            try
            {
                DataTable dt = EjecturaSQL(consulta, "BCO_CUENTA");

                DataRow dr1 = dt.NewRow();
                dr1["cuenta"] = "1100007001";
                dr1["descripcion"] = "PRODUBANCO";
                dr1["numero"] = "2005109376";
                dt.Rows.Add(dr1);

                DataRow dr2 = dt.NewRow();
                dr2["cuenta"] = "1100008001";
                dr2["descripcion"] = "PICHINCHA";
                dr2["numero"] = "3257214904\u00A0";
                dt.Rows.Add(dr2);

                DataRow dr3 = dt.NewRow();
                dr3["cuenta"] = "1100009001";
                dr3["descripcion"] = "INTERNACIONAL";
                dr3["numero"] = "9800612094\u00A0";
                dt.Rows.Add(dr3);

                DataRow dr4 = dt.NewRow();
                dr4["cuenta"] = "1100009301";
                dr4["descripcion"] = "INTERNACIONAL\u00A0";
                dr4["numero"] = "667689\u00A0";
                dt.Rows.Add(dr4);

                DataRow dr5 = dt.NewRow();
                dr5["cuenta"] = "1100010101";
                dr5["descripcion"] = "PACIFICO";
                dr5["numero"] = "04778499\u00A0";
                dt.Rows.Add(dr5);

                DataRow dr6 = dt.NewRow();
                dr6["cuenta"] = "1100012101";
                dr6["descripcion"] = "BAN ECUADOR";
                dr6["numero"] = "3001169959\u00A0";
                dt.Rows.Add(dr6);

                DataRow dr7 = dt.NewRow();
                dr7["cuenta"] = "1100014101";
                dr7["descripcion"] = "BOLIVARIANO";
                dr7["numero"] = "5005031697\u00A0";
                dt.Rows.Add(dr7);
                
                DataRow dr8 = dt.NewRow();
                dr8["cuenta"] = "1100015101";
                dr8["descripcion"] = "GUAYAQUIL";
                dr8["numero"] = "6240712\u00A0";
                dt.Rows.Add(dr8);

                DataRow dr9 = dt.NewRow();
                dr9["cuenta"] = "1100017101";
                dr9["descripcion"] = "RUMIÑAHUI";
                dr9["numero"] = "8016910004\u00A0";
                dt.Rows.Add(dr9);

                DataRow dr10 = dt.NewRow();
                dr10["cuenta"] = "1100019101";
                dr10["descripcion"] = "SOLIDARIO";
                dr10["numero"] = "59265000138\u00A0";
                dt.Rows.Add(dr10);

                DataRow dr11 = dt.NewRow();
                dr11["cuenta"] = "1100020102";
                dr11["descripcion"] = "CITIBANK";
                dr11["numero"] = "82597115\u00A0";
                dt.Rows.Add(dr11);

                DataRow dr12 = dt.NewRow();
                dr12["cuenta"] = "1100022101";
                dr12["descripcion"] = "AUSTRO";
                dr12["numero"] = "17817957\u00A0";
                dt.Rows.Add(dr12);

                DataRow dr13 = dt.NewRow();
                dr13["cuenta"] = "1100023101";
                dr13["descripcion"] = "COOP. AH. HUAICANA";
                dr13["numero"] = "101066108\u00A0";
                dt.Rows.Add(dr13);

                DataRow dr14 = dt.NewRow();
                dr14["cuenta"] = "1100024101";
                dr14["descripcion"] = "COOP. AH. SAN ISIDRO\u00A0";
                dr14["numero"] = "85530202877\u00A0";
                dt.Rows.Add(dr14);

                DataRow dr15 = dt.NewRow();
                dr15["cuenta"] = "1100025101";
                dr15["descripcion"] = "COOP. AH. JEP\u00A0";
                dr15["numero"] = "406053865000\u00A0";
                dt.Rows.Add(dr15);

                DataRow dr16 = dt.NewRow();
                dr16["cuenta"] = "1100026101";
                dr16["descripcion"] = "COOP. AH. OSCUS\u00A0";
                dr16["numero"] = "1374304511\u00A0";
                dt.Rows.Add(dr16);

                DataRow dr17 = dt.NewRow();
                dr17["cuenta"] = "1100027101";
                dr17["descripcion"] = "COOP. AH. COOPROGRESO\u00A0";
                dr17["numero"] = "410308000024\u00A0";
                dt.Rows.Add(dr17);

                DataRow dr18 = dt.NewRow();
                dr18["cuenta"] = "1100028101";
                dr18["descripcion"] = "COOP. AH. PUELLARO\u00A0";
                dr18["numero"] = "10030005561\u00A0";
                dt.Rows.Add(dr18);

                DataRow dr19 = dt.NewRow();
                dr19["cuenta"] = "1100031101";
                dr19["descripcion"] = "MACHALA\u00A0";
                dr19["numero"] = "1140154306\u00A0";
                dt.Rows.Add(dr19);

                DataRow dr20 = dt.NewRow();
                dr20["cuenta"] = "1100033101";
                dr20["descripcion"] = "COOP. ALIANZA DEL VALLE\u00A0";
                dr20["numero"] = "020010850\u00A0";
                dt.Rows.Add(dr20);

                DataRow dr21 = dt.NewRow();
                dr21["cuenta"] = "1100034101";
                dr21["descripcion"] = "JARDIN AZUAYO";
                dr21["numero"] = "2634198\u00A0";
                dt.Rows.Add(dr21);


                return dt;

            }
            catch (Exception)
            {
                // A null table from EjecturaSQL makes NewRow throw, and that also ends here with
                // null.
                return null;
            }
        }
        /// <summary>
        /// Returns the distinct active banks as code and description, sorted by description. The
        /// table is named "BCO_CUENTA", although the query reads BCO_BANCO.
        /// </summary>
        public DataTable Cuentas()
        {
            string consulta = $@"  SELECT distinct [banco]
      ,[descripcion]
  FROM [EasyContabilidad].[dbo].[BCO_BANCO] b with(nolock)
  where b.estado = 'A'
    order by descripcion
                          ";
            try
            {
                DataTable dt = EjecturaSQL(consulta, "BCO_CUENTA");

                return dt;

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the customer's open-item list from the service response. It keeps uncompensated
        /// documents of types RV, DY, CD and NT and works out for each one the amount paid and the
        /// balance. It returns null when no mapping row exists.
        /// </summary>
        public DataTable CargarFacturasClientesSAP(string id_cliente)
        {
            string consulta = "select * from [EasygestionEmpresarial].[cli].[tbl_ClienteSAP] where cct_numero_id_cliente = @id_cliente";
            DataTable dt = EjecutarConsultaParametrizada(consulta, "tbl_clientes", new SqlParameter("@id_cliente", id_cliente ?? ""));
            if (dt == null || dt.Rows.Count == 0)
                return null;

            ///conecta con sap para sacar la cuenta
            I110Datos data = new I110Datos
            {
                PartAbiertasClientes = new List<PartAbiertasClientes>() {
                        new PartAbiertasClientes
                        {
                            Sociedad = "1000",
                            Cliente =  dt.Rows[0]["cct_codigo_sap"].ToString(),
                            FechaClave = DateTime.Now.ToString("yyyy-MM-dd")
                        }
                    },
            };
            I110Respuesta i110Resp = null;
            // There is no try in this method, so a service fault, or a null response reaching the
            // filter below, propagates to the caller.
            using (ServicioConsumoSoapClient cliente = new ServicioConsumoSoapClient())
            {
                i110Resp = cliente.GetConsfactnotcrednotdeb(data);
            }
            // An item is kept only when DocumentoCompensacion is exactly "" and its posting key is
            // neither "14" nor "11". Each kept item gets as referencia all lines of the full
            // response whose ReferenciaFactura equals its NDocumento, whether or not those lines
            // were filtered out.
            var tipoDocs = new List<string> { "RV","DY","CD", "NT" };
            var lstCompensadas = i110Resp.PartAbiertasClientesResult.Where(a => tipoDocs.Contains(a.ClaseDocumento) && a.DocumentoCompensacion == ""
               && !a.ClavedeContabilizacion.Equals("14") && !a.ClavedeContabilizacion.Equals("11")
               ).Select(a => new { a, referencia = i110Resp.PartAbiertasClientesResult.Where(b => b.ReferenciaFactura == a.NDocumento).ToList() }).ToList();

            // "top 0" returns only the column layout of tbl_cxcobrar plus tipodocumento and
            // fecha_apagar. When no item passes the filter, the table comes back empty but with
            // its columns.
            consulta = "select top 0 serie_factura,FechaRegistro,valor_apagar,valor_pagado,0.00 as Saldo,'' as Valor_acobrar,numero_factura_origen, '' as tipodocumento, fecha_apagar from  tbl_cxcobrar WITH(NOLOCK)";
            var dtFactura = EjecturaSQL(consulta, "tbl_cxcobrar");
            if(lstCompensadas.Count == 0)
                return dtFactura;

            foreach (var f in lstCompensadas)
            {
                DataRow dr = dtFactura.NewRow();
                // The series number comes from ClavedeRef3 for posting key "04" and from
                // NumeroDocumento for any other key. An empty result falls back to NDocumento.
                dr["serie_factura"] = f.a.ClavedeContabilizacion.Equals("04") ? f.a.ClavedeRef3 : f.a.NumeroDocumento;
                if (dr["serie_factura"].ToString().Equals(""))
                {
                    dr["serie_factura"] =  f.a.NDocumento;
                }
                // For NT documents, Asignacion replaces whatever the series number rules above
                // produced.
                if (f.a.ClaseDocumento.Equals("NT"))
                {
                    dr["serie_factura"] = f.a.Asignacion;
                }
                dr["FechaRegistro"] = f.a.FechaDocumento.ToString("yyyy-MM-dd");
                dr["valor_apagar"] = f.a.ImporteML;
                // A reference line counts as compensated when ClavedeRef3 is "COMPENSADO" or it
                // has a compensation document. Each branch below sums ImporteML over a different
                // set of lines.
                if (f.a.ClavedeContabilizacion.Equals("04") && f.a.ClaseDocumento.Equals("RV"))
                {
                    if (f.a.ClavedeRef3.Contains("002F"))
                    {
                        // For a key-04 RV item whose reference holds "002F", only the
                        // uncompensated lines are summed, because the factor 0 drops the
                        // compensated ones.
                        dr["valor_pagado"] = f.referencia.Sum(x => x.ImporteML * ((x.ClavedeRef3.Equals("COMPENSADO") || !string.IsNullOrEmpty(x.DocumentoCompensacion)) ? 0 : 1));
                    }
                    else
                    {
                        if (f.a.ClaseDocumento.Equals("NT"))
                        {
                            dr["valor_pagado"] = f.referencia.Sum(x => x.ImporteML);
                        }
                        else
                        {
                            // Otherwise only the compensated RV lines are summed. Example:
                            // reference lines of 20 (RV, compensated) and 30 (RV, open) give
                            // valor_pagado 20.
                            dr["valor_pagado"] = f.referencia.Where(x => (x.ClavedeRef3.Equals("COMPENSADO") || !string.IsNullOrEmpty(x.DocumentoCompensacion)) && (x.ClaseDocumento.Equals("RV"))).Sum(x => x.ImporteML);
                        }

                    }
                }
                else if (f.a.ClavedeContabilizacion.Equals("01") && f.a.ClaseDocumento.Equals("NT"))
                {
                    // For a key-01 NT item, only the CD lines marked "COMPENSADO" count as paid.
                    dr["valor_pagado"] = f.referencia.Where(x => x.ClaseDocumento.Equals("CD") && x.ClavedeRef3.Equals("COMPENSADO")).Sum(x => x.ImporteML);
                }
                else if (f.a.ClavedeContabilizacion.Equals("04") && f.a.ClaseDocumento.Equals("DY"))
                {
                    // For a key-04 DY item, only the compensated DG lines count as paid.
                    dr["valor_pagado"] = f.referencia.Where(x => (x.ClavedeRef3.Equals("COMPENSADO") || !string.IsNullOrEmpty(x.DocumentoCompensacion)) && (x.ClaseDocumento.Equals("DG"))).Sum(x => x.ImporteML);
                }
                else
                {
                    // In every other case the uncompensated lines are summed, as in the "002F"
                    // branch.
                    dr["valor_pagado"] = f.referencia.Sum(x => x.ImporteML * ((x.ClavedeRef3.Equals("COMPENSADO") || !string.IsNullOrEmpty(x.DocumentoCompensacion)) ? 0 : 1));
                }

                // Example: valor_apagar 100 and uncompensated references of 30 and 10 in the
                // default branch give valor_pagado 40 and Saldo 60.
                dr["Saldo"] = Convert.ToDecimal(dr["valor_apagar"]) - Convert.ToDecimal(dr["valor_pagado"]);
                dr["Valor_acobrar"] = 0.00;
                dr["numero_factura_origen"] = 0;
                dr["tipodocumento"] = f.a.ClaseDocumento.ToUpper();
                // The due date is written with the parameterless ToString, so its format follows
                // the current culture, unlike FechaRegistro's fixed yyyy-MM-dd.
                dr["fecha_apagar"] = f.a.FechadeVencimiento.ToString();
                dtFactura.Rows.Add(dr);
            }

            return dtFactura;
        }

        /// <summary>
        /// Returns the customer's licence records from GE_LicenciasPsicotropicos, or null when the
        /// query fails.
        /// </summary>
        public DataTable HistorialLicenciasControlados(string numeroIdcliente)
        {
            string consulta = "select * from [dbo].[GE_LicenciasPsicotropicos] where glp_id_cliente = @id_cliente";
            DataTable dt = EjecutarConsultaParametrizada(consulta, "GE_LicenciasPsicotropicos", new SqlParameter("@id_cliente", numeroIdcliente ?? ""));
            return dt;
        }

        /// <summary>
        /// Runs a parameterized query into a new table named tabla. Every read in this file that
        /// takes parameters goes through here.
        /// </summary>
        private DataTable EjecutarConsultaParametrizada(string consulta, string tabla, params SqlParameter[] parametros)
        {
            DataTable dt = new DataTable(tabla);
            try
            {
                using (SqlCommand cmd = new SqlCommand(consulta, objCon))
                using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                {
                    cmd.Parameters.AddRange(parametros);
                    // Fill opens objCon when it is closed and closes it again afterwards, so
                    // callers don't manage the connection for reads.
                    da.Fill(dt);
                }
                return dt;
            }
            catch (Exception)
            {
                // Any failure becomes null, and callers tell an error from no data by checking for
                // null.
                return null;
            }
        }
    }
}
