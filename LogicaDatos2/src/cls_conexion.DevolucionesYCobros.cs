/*
 * Builds and runs SQL queries that list a client's invoice lines together with the packs and units
 * still open for return. It also serves lookups for return warehouses, return and cause types,
 * product lots, pending credit notes and undeposited payment receipts, and it sends collection
 * notices by email. Caller strings are spliced into the SQL text after EscaparLiteralSql, or after
 * ListaLiteralesSql for comma-separated lists. When a query comes back null or empty, the method
 * returns a new DataTable with no columns, so callers must check the row count before reading
 * columns. The two invoice searches filter their rows to the cutoff year or later, and
 * enviaremail_cobros stores the payment rows before it sends any mail.
 */
using CrystalDecisions.Shared;
using GeneraGuiaEasyTini;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Net.Mail;
using System.Text;

namespace LogicaDatos2
{
    public partial class cls_conexion
    {
        /// <summary>
        /// Returns one client's invoice lines within a date range, optionally for a single product,
        /// each with the packs and loose units that can still be returned. Start and end are
        /// expected as "yyyy-MM-dd" or "yyyy-MM-dd HH:mm". The returned table is named
        /// tbl_tipodevclientes.
        /// </summary>
        public DataTable FacturasDevolucion(string articulo, string fechaI, string fechaF, string idcliente)
        {
            //si fecha inicio no tiene longitud se ponen las horas en el formato
            if (!DateTime.TryParseExact(fechaI, "yyyy-MM-dd HH:mm", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out _))
            {
                // A date-only start such as "yyyy-MM-dd" becomes "yyyy-MM-dd 00:00" so the range
                // starts at midnight. Any other text that fails the exact parse also gets the
                // suffix, and ParseExact below then throws a FormatException.
                fechaI = fechaI + " 00:00";
            }

            //si fecha fin no tiene longitud se ponen las horas en el formato
            if (!DateTime.TryParseExact(fechaF, "yyyy-MM-dd HH:mm", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out _))
            {
                // A date-only end gets the last minute of the day, so invoices issued during that
                // day still pass the <= comparison. The end value is never parsed afterwards; it
                // is only escaped.
                fechaF = fechaF + " 23:59";
            }

            // This parse validates the start value and produces dateI for the comparison with the
            // fixed earliest search date in dateS.
            DateTime dateI = DateTime.ParseExact(fechaI, "yyyy-MM-dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
            DateTime dateS = DateTime.ParseExact("2021-01-01 00:00", "yyyy-MM-dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);

            if (dateI < dateS)
            {
                // A start earlier than dateS is raised to it, so older invoices never enter the
                // main query.
                fechaI = "2021-01-01 00:00";
            }

            // fechaI needs no escaping here because it either parsed in the exact format above or
            // was replaced by the fixed literal.
            articulo = EscaparLiteralSql(articulo);
            fechaF = EscaparLiteralSql(fechaF);
            idcliente = EscaparLiteralSql(idcliente);

            // The inner query z yields one row per invoice line, with the editable columns
            // (marcado, entero_dev, devolver_entero, the ded_ columns and so on) set to zero or
            // blank for the caller to fill. cant is the invoiced quantity in packs, and bon is the
            // integer parsed from the second '+'-separated piece of the line's observation. The
            // outer select passes three values to fn_DevolucionPendienteUnidades: the total units
            // sold, (cant + bon) * valor_POS; the units already returned, or 0 when no return row
            // matches; and valor_POS.
            string sql1 = @"

 select z.*, 

(SELECT disponible_entero FROM [com].[fn_DevolucionPendienteUnidades](((z.cant  + z.bon) * z.valor_POS), isnull(totalunidades,0), z.valor_POS))
AS disponible_entero,
(SELECT disponible_fraccion FROM [com].[fn_DevolucionPendienteUnidades](((z.cant  + z.bon) * z.valor_POS), isnull(totalunidades,0), z.valor_POS))
AS disponible_fraccion
 
			
						from (
                            select distinct 0 as marcado, mf.serie_factura, df.codigo_producto, ar.descripcion, 
                            0 as entero_dev, 0 as unidad_dev, 

							df.cantidad as cant,

							(SELECT [EasygestionEmpresarial].[com].[fn_TryParseInt] ((SELECT  SPLITDATA from [EasygestionEmpresarial].[dbo].[FN_GEN_SplitString](observacion_det, '+') where numfila = 2)))  
							as bon,

                            '' as lote, '' as fecha_expiracion,
                            df.precio, df.descuento, df.precio_total, mf.fecha_factura, dir.direccion, ar.valor_pos, ar.iva, 'N' as valido, '' as verificacion
						    , 0 as devolver_entero, 0 as devolver_fraccion
                            , 0 as ded_precio_venta, 0 as ded_descuento, 0 as ded_total
                            , 0.0 as totalfactura
                            from [EasygestionEmpresarial].dbo.tbl_maestrofact mf(nolock)
                            inner join [EasygestionEmpresarial].dbo.tbl_detallefact df(nolock) on 
                            mf.Compania  = df.Compania
                            and mf.Sucursal = df.Sucursal
                            and mf.Oficina = df.Oficina
                            and mf.numero_factura = df.numero_factura
                            inner join [EasygestionEmpresarial].dbo.tbl_articulos ar(nolock) on ar.codigo = df.codigo_producto
                            inner join [EasygestionEmpresarial].dbo.tbl_direcciones dir(nolock) on dir.id_direccion = mf.direccion and dir.numero_idcliente = mf.numero_idcliente
                   
where 1=1 ";
            // With no product code, every line of the client's invoices in the range is listed;
            // otherwise only lines of that product are. In both branches only series containing
            // the letter F qualify.
            if (String.IsNullOrEmpty(articulo))
            {
                sql1 = sql1 +
                    @"
                            and
                            mf.fecha_factura >= '" + fechaI + "' and mf.fecha_factura <= '" + fechaF + @"' and mf.numero_idcliente = '" + idcliente + @"' and MF.serie_factura like '%F%'";
            }
            else
            {
                sql1 = sql1 +
                     @"
                            and
                            mf.fecha_factura >= '" + fechaI + "' and mf.fecha_factura <= '" + fechaF + @"' and df.codigo_producto = '" + articulo + @"' and mf.numero_idcliente = '" + idcliente + @"' and MF.serie_factura like '%F%'";
            }
            // The units already returned come from two sources, merged by a full outer join on
            // invoice and product. The first is the commercial return records, excluding annulled
            // ones, counted as entero * valor_pos + unidad; for example, 2 packs and 5 units at 10
            // per pack gives 25. The second is cantidad_devuelta on the invoice lines, in packs,
            // counted as cantidad_devuelta * valor_pos. isnull prefers the commercial figure when
            // both exist.
            sql1 = sql1 + @"
                            ) z

							left join 
							(

              select isnull(a.ded_serie_factura, rec.ded_serie_factura) as ded_serie_factura
, isnull(a.ded_codigo_producto, rec.ded_codigo_producto) as ded_codigo_producto
, isnull(a.totalunidades, rec.totalunidades) as totalunidades
, isnull(a.valor_pos, rec.valor_pos) as valor_pos 
from (
              select ded_serie_factura, ded_codigo_producto, ((sum(ded_entero)*valor_pos) + sum(ded_unidad)) as totalunidades, valor_pos
                            from [EasygestionEmpresarial].com.[tbl_DevolucionesComercial_cab] a(nolock)
                            inner join [EasygestionEmpresarial].[com].[tbl_DevolucionesComercial_det] b(nolock) on a.dev_numero_devolucion = b.dev_numero_devolucion
                            inner join [EasygestionEmpresarial].dbo.tbl_articulos ar(nolock) on ar.codigo = b.ded_codigo_producto
                            where a.dev_estado not in ('Anulado', 'Anulada')
                            and a.dev_numero_idcliente = '" + idcliente + @"' 
							group by ded_serie_factura, ded_codigo_producto, valor_POS
              ) a

              FULL OUTER JOIN (

               SELECT  F.serie_factura as ded_serie_factura, F.codigo_producto as ded_codigo_producto, F.cantidad_devuelta * valor_pos as totalunidades, valor_pos
                 FROM 
                 ( 
                     SELECT dt.Compania, dt.Sucursal, dt.Oficina, dt.tipo_documento, dt.numero_factura, dt.codigo_producto, dt.secuencial, dt.cantidad - ISNULL(SUM(dfdev.cantidad),0)  cantidad, dt.precio, dt.descuento, dt.precio_total, dt.codigo_motivo, dt. 
                                           cantidad_devuelta, dt.cantidad_entregada, dt.excento_iva, dt.costo, dt.tipoproducto, dt.comision, dt.IdTaxGroup, dt.tipolinea, dt.comentario, dt.Descripcion, dt.valor_ice, dt. 
                                           valor_iva, dt.tipo, dt.Rangos_Referencia, dt.Serie_Factura, dt.Total_Ice_Item, dt.Total_Iva_Item, dt.Observacion_det, dt.Descuento_Factura 
                             ,ar.descripcion descripcionart,ar.valor_pos 
                     FROM dbo.tbl_detallefact dt WITH(NOLOCK)  
                     INNER JOIN dbo.tbl_articulos ar WITH(NOLOCK)   
                     ON dt.codigo_producto = ar.codigo  
                     left JOIN [EasygestionEmpresarial].dbo.tbl_maestrofact mf WITH(NOLOCK)  
                     ON dt.numero_factura=mf.numero_devolucion and mf.estatus='A'
                     left JOIN dbo.tbl_detallefact dfdev WITH(NOLOCK)  
                     ON dfdev.Serie_Factura=mf.Serie_Factura AND dt.codigo_producto=dfdev.codigo_producto 
                    WHERE  
                    mf.fecha_factura >= '" + fechaI + "' and mf.fecha_factura <= '" + fechaF + @"' and mf.numero_idcliente = '" + idcliente + @"' 
                     GROUP BY  dt.Compania, dt.Sucursal, dt.Oficina, dt.tipo_documento, dt.numero_factura, dt.codigo_producto, dt.secuencial, dt.cantidad, dt.precio, dt.descuento, dt.precio_total, dt.codigo_motivo, dt. 
                                           cantidad_devuelta, dt.cantidad_entregada, dt.excento_iva, dt.costo, dt.tipoproducto, dt.comision, dt.IdTaxGroup, dt.tipolinea, dt.comentario, dt.Descripcion, dt.valor_ice, dt. 
                                           valor_iva, dt.tipo, dt.Rangos_Referencia, dt.Serie_Factura, dt.Total_Ice_Item, dt.Total_Iva_Item, dt.Observacion_det, dt.Descuento_Factura 
                                           ,ar.descripcion,ar.valor_pos 
               )
               F where cantidad_devuelta > 0              
) rec on rec.ded_serie_factura = a.ded_serie_factura and rec.ded_codigo_producto = a.ded_codigo_producto

							) det
							on
							det.ded_codigo_producto = z.codigo_producto and z.serie_factura = det.ded_serie_factura

";

            // A null result from EjecturaSQL is turned into an empty table under the same name, so
            // the caller gets a table rather than null.
            DataTable Tabla = EjecturaSQL(sql1, "tbl_tipodevclientes");

            if (Tabla == null)
            {
                Tabla = new DataTable("tbl_tipodevclientes");
                return Tabla;
            }
            else
            {
                if (Convert.ToDateTime(fechaI).Year < 2020)
                {
                    sql1 = sql1.Replace("[EasygestionEmpresarial].dbo.tbl_maestrofact", "EasyGestionHistorico.dbo.tbl_maestrofact_1");
                    sql1 = sql1.Replace("[EasygestionEmpresarial].dbo.tbl_detallefact", "EasyGestionHistorico.dbo.tbl_detallefact_1");
                    DataTable tabla2 = EjecturaSQL(sql1, "tbl_tipodevclientes");

                    foreach (DataRow dr in tabla2.Rows)
                    {
                        DataTable temp = Tabla.Copy();
                        temp.DefaultView.RowFilter = "serie_factura = '" + dr["serie_factura"] + "'";
                        temp = temp.DefaultView.ToTable();
                        if (temp.Rows.Count == 0)
                            Tabla.ImportRow(dr);
                    }

                    var rowsToKeep = Tabla.AsEnumerable().Where(row => row.Field<DateTime>("fecha_factura").Year >= 2021);

                    if (rowsToKeep.Count() == 0 || rowsToKeep == null)
                    {
                        Tabla = new DataTable("tbl_tipodevclientes");
                        return Tabla;
                    }
                    else
                    {
                        Tabla = rowsToKeep.CopyToDataTable();
                        Tabla.TableName = "tbl_tipodevclientes";
                        return Tabla;
                    }
                }
                else
                {
                    // An empty result is replaced by a fresh table with no columns, not by the
                    // query's schema-bearing table.
                    if (Tabla.Rows.Count == 0)
                    {
                        Tabla = new DataTable("tbl_tipodevclientes");
                        return Tabla;
                    }
                    else
                    {
                        // Only rows whose fecha_factura falls in the cutoff year or later are
                        // kept. Field<DateTime> expects the column to hold DateTime values.
                        var rowsToKeep = Tabla.AsEnumerable().Where(row => row.Field<DateTime>("fecha_factura").Year >= 2021);

                        // The count is checked before CopyToDataTable because that method throws
                        // on an empty sequence.
                        if (rowsToKeep.Count() == 0 || rowsToKeep == null)
                        {
                            Tabla = new DataTable("tbl_tipodevclientes");
                            return Tabla;
                        }
                        else
                        {
                            Tabla = rowsToKeep.CopyToDataTable();
                            // CopyToDataTable builds a new table, so the expected name has to be
                            // set again.
                            Tabla.TableName = "tbl_tipodevclientes";
                            return Tabla;
                        }
                    }
                }
                
            }
        }

        /// <summary>
        /// Returns a client's invoice lines with their returnable quantities, searched either by
        /// part of the invoice series or by date range. When the current tables return nothing, it
        /// reruns the same SQL against the historical tables.
        /// </summary>
        public DataTable FacturaDevolucion(String factura, string idCliente, string fechaI, string fechaF)
        {
            if (fechaI.Equals(""))
            {
                // An empty start date is replaced by a fixed compact date literal. An empty end
                // date is not defaulted and goes into the SQL as it is.
                fechaI = "20210101";
            }

            factura = EscaparLiteralSql(factura);
            idCliente = EscaparLiteralSql(idCliente);
            fechaI = EscaparLiteralSql(fechaI);
            fechaF = EscaparLiteralSql(fechaF);

            string sql1 = @"

 select z.*, 
						
(SELECT disponible_entero FROM [com].[fn_DevolucionPendienteUnidades](((z.cant  + z.bon) * z.valor_POS), isnull(totalunidades,0), z.valor_POS))
AS disponible_entero,
(SELECT disponible_fraccion FROM [com].[fn_DevolucionPendienteUnidades](((z.cant  + z.bon) * z.valor_POS), isnull(totalunidades,0), z.valor_POS))
AS disponible_fraccion
 
			
						from (
                            select distinct 0 as marcado, mf.serie_factura, df.codigo_producto, ar.descripcion, 
                            0 as entero_dev, 0 as unidad_dev, 

							df.cantidad as cant,

							(SELECT [EasygestionEmpresarial].[com].[fn_TryParseInt] ((SELECT  SPLITDATA from [EasygestionEmpresarial].[dbo].[FN_GEN_SplitString](observacion_det, '+') where numfila = 2)))  
							as bon,

                            '' as lote, '' as fecha_expiracion,
                            df.precio, df.descuento, df.precio_total, mf.fecha_factura, dir.direccion, ar.valor_pos, ar.iva, 'N' as valido, '' as verificacion
						    , 0 as devolver_entero, 0 as devolver_fraccion
                            , 0 as ded_precio_venta, 0 as ded_descuento, 0 as ded_total
                            , 0.0 as totalfactura
                            from [EasygestionEmpresarial].dbo.tbl_maestrofact mf(nolock)
                            inner join [EasygestionEmpresarial].dbo.tbl_detallefact df(nolock) on 
                            mf.Compania  = df.Compania
                            and mf.Sucursal = df.Sucursal
                            and mf.Oficina = df.Oficina
                            and mf.numero_factura = df.numero_factura
                            inner join [EasygestionEmpresarial].dbo.tbl_articulos ar(nolock) on ar.codigo = df.codigo_producto
                            inner join [EasygestionEmpresarial].dbo.tbl_direcciones dir(nolock) on dir.id_direccion = mf.direccion and dir.numero_idcliente = mf.numero_idcliente
                   
where 1=1 ";
            // A non-empty factura matches any series containing it, restricted to office 001 and
            // series containing F. In that branch the date range does not limit the invoice lines,
            // but it still limits the invoice-line returns in the rec subquery below.
            if (!String.IsNullOrEmpty(factura))
            {
                sql1 = sql1 +
                    @"   and
                            mf.serie_factura like '%" + factura + @"%' and mf.oficina = '001' and mf.numero_idcliente = '" + idCliente + @"' and MF.serie_factura like '%F%'";

            }
            else
            {
                // Without a series fragment, lines are chosen by client, office 001 and the date
                // range on fecha_factura.
                sql1 = sql1 +
                    @"
                            and
                            mf.oficina = '001' and mf.numero_idcliente = '" + idCliente + @"' and fecha_factura >= '" + fechaI + @"' and fecha_factura <= '" + fechaF + @"' and MF.serie_factura like '%F%'";
            }
            // These joins compute the units already returned per invoice and product from the same
            // two sources as in FacturasDevolucion. The date range and the client apply to the
            // invoice-line source, and only the client applies to the commercial returns.
            sql1 = sql1 + @"
                            ) z

							left join 
							(

              select isnull(a.ded_serie_factura, rec.ded_serie_factura) as ded_serie_factura
, isnull(a.ded_codigo_producto, rec.ded_codigo_producto) as ded_codigo_producto
, isnull(a.totalunidades, rec.totalunidades) as totalunidades
, isnull(a.valor_pos, rec.valor_pos) as valor_pos 
from (
              select ded_serie_factura, ded_codigo_producto, ((sum(ded_entero)*valor_pos) + sum(ded_unidad)) as totalunidades, valor_pos
                            from [EasygestionEmpresarial].com.[tbl_DevolucionesComercial_cab] a(nolock)
                            inner join [EasygestionEmpresarial].[com].[tbl_DevolucionesComercial_det] b(nolock) on a.dev_numero_devolucion = b.dev_numero_devolucion
                            inner join [EasygestionEmpresarial].dbo.tbl_articulos ar(nolock) on ar.codigo = b.ded_codigo_producto
                            where a.dev_estado not in ('Anulado', 'Anulada') 
                            and a.dev_numero_idcliente = '" + idCliente + @"' 
							group by ded_serie_factura, ded_codigo_producto, valor_POS
              ) a

              FULL OUTER JOIN (

               SELECT  F.serie_factura as ded_serie_factura, F.codigo_producto as ded_codigo_producto, F.cantidad_devuelta * valor_pos as totalunidades, valor_pos
                 FROM 
                 ( 
                     SELECT dt.Compania, dt.Sucursal, dt.Oficina, dt.tipo_documento, dt.numero_factura, dt.codigo_producto, dt.secuencial, dt.cantidad - ISNULL(SUM(dfdev.cantidad),0)  cantidad, dt.precio, dt.descuento, dt.precio_total, dt.codigo_motivo, dt. 
                                           cantidad_devuelta, dt.cantidad_entregada, dt.excento_iva, dt.costo, dt.tipoproducto, dt.comision, dt.IdTaxGroup, dt.tipolinea, dt.comentario, dt.Descripcion, dt.valor_ice, dt. 
                                           valor_iva, dt.tipo, dt.Rangos_Referencia, dt.Serie_Factura, dt.Total_Ice_Item, dt.Total_Iva_Item, dt.Observacion_det, dt.Descuento_Factura 
                             ,ar.descripcion descripcionart,ar.valor_pos 
                     FROM dbo.tbl_detallefact dt WITH(NOLOCK)  
                     INNER JOIN dbo.tbl_articulos ar WITH(NOLOCK)   
                     ON dt.codigo_producto = ar.codigo  
                     left JOIN [EasygestionEmpresarial].dbo.tbl_maestrofact mf WITH(NOLOCK)  
                     ON dt.numero_factura=mf.numero_devolucion and mf.estatus='A'
                     left JOIN dbo.tbl_detallefact dfdev WITH(NOLOCK)  
                     ON dfdev.Serie_Factura=mf.Serie_Factura AND dt.codigo_producto=dfdev.codigo_producto 
                    WHERE  
                    mf.fecha_factura >= '" + fechaI + "' and mf.fecha_factura <= '" + fechaF + @"' and mf.numero_idcliente = '" + idCliente + @"' 
                     GROUP BY  dt.Compania, dt.Sucursal, dt.Oficina, dt.tipo_documento, dt.numero_factura, dt.codigo_producto, dt.secuencial, dt.cantidad, dt.precio, dt.descuento, dt.precio_total, dt.codigo_motivo, dt. 
                                           cantidad_devuelta, dt.cantidad_entregada, dt.excento_iva, dt.costo, dt.tipoproducto, dt.comision, dt.IdTaxGroup, dt.tipolinea, dt.comentario, dt.Descripcion, dt.valor_ice, dt. 
                                           valor_iva, dt.tipo, dt.Rangos_Referencia, dt.Serie_Factura, dt.Total_Ice_Item, dt.Total_Iva_Item, dt.Observacion_det, dt.Descuento_Factura 
                                           ,ar.descripcion,ar.valor_pos 
               )
               F where cantidad_devuelta > 0              
) rec on rec.ded_serie_factura = a.ded_serie_factura and rec.ded_codigo_producto = a.ded_codigo_producto

							) det
							on
							det.ded_codigo_producto = z.codigo_producto and z.serie_factura = det.ded_serie_factura

";

            // The query runs under the name tbl_maestrofact, but every branch below returns its
            // table as tbl_tipodevclientes.
            DataTable Tabla = EjecturaSQL(sql1, "tbl_maestrofact");

            if (Tabla == null)
            {
                Tabla = new DataTable("tbl_tipodevclientes");
                return Tabla;
            }
            else
            {
                // The historical rerun happens only when the current tables return no rows at all.
                if (Tabla.Rows.Count == 0)
                {
                    // Only the bracket-qualified table names are swapped. The unqualified
                    // dbo.tbl_detallefact references inside the returns subquery keep their
                    // current names.
                    sql1 = sql1.Replace("[EasygestionEmpresarial].dbo.tbl_maestrofact", "EasyGestionHistorico.dbo.tbl_maestrofact_1");
                    sql1 = sql1.Replace("[EasygestionEmpresarial].dbo.tbl_detallefact", "EasyGestionHistorico.dbo.tbl_detallefact_1");
                    DataTable tabla2 = EjecturaSQL(sql1, "tbl_tipodevclientes");
                    // A null historical result becomes an empty table, so the merge loop runs zero
                    // times.
                    if (tabla2 == null)
                        tabla2 = new DataTable("tbl_tipodevclientes");

                    // A historical row is imported only if Tabla holds no row with the same
                    // serie_factura at that moment. Rows imported earlier in this loop count,
                    // because Tabla grows as the loop runs.
                    foreach (DataRow dr in tabla2.Rows)
                    {
                        // Filtering a copy lets RowFilter and ToTable run without changing the
                        // default view of Tabla itself.
                        DataTable temp = Tabla.Copy();
                        temp.DefaultView.RowFilter = "serie_factura = '" + dr["serie_factura"] + "'";
                        temp = temp.DefaultView.ToTable();
                        if (temp.Rows.Count == 0)
                            Tabla.ImportRow(dr);
                    }

                    // Rows are kept only when fecha_factura falls in the cutoff year or later,
                    // whether they came from the current or the historical tables.
                    var rowsToKeep = Tabla.AsEnumerable().Where(row => row.Field<DateTime>("fecha_factura").Year >= 2021);

                    // The emptiness check must come first because CopyToDataTable throws on an
                    // empty sequence.
                    if (rowsToKeep.Count() == 0 || rowsToKeep == null)
                    {
                        Tabla = new DataTable("tbl_tipodevclientes");
                        return Tabla;
                    }
                    else
                    {
                        Tabla = rowsToKeep.CopyToDataTable();
                        // CopyToDataTable returns a new table, so the name is set again.
                        Tabla.TableName = "tbl_tipodevclientes";
                        return Tabla;
                    }
                }
                else
                {
                    var rowsToKeep = Tabla.AsEnumerable().Where(row => row.Field<DateTime>("fecha_factura").Year >= 2021);

                    if (rowsToKeep.Count() == 0 || rowsToKeep == null)
                    {
                        Tabla = new DataTable("tbl_tipodevclientes");
                        return Tabla;
                    }
                    else
                    {
                        Tabla = rowsToKeep.CopyToDataTable();
                        Tabla.TableName = "tbl_tipodevclientes";
                        return Tabla;
                    }
                }
            }
        }

        /// <summary>
        /// Lists the warehouses whose name contains "devoluciones", returning idbodega and nombre.
        /// </summary>
        public DataTable BodegaDevoluciones()
        {
            string sql1 = @"
                            select idbodega, nombre from tbl_bodegas(nolock) where nombre like '%devoluciones%'
                            ";
            DataTable Tabla = EjecturaSQL(sql1, "tbl_bodegas");

            // As in the other lookups here, a null or empty result is replaced by a new table with
            // no columns under the same name.
            if (Tabla == null)
            {
                Tabla = new DataTable("tbl_bodegas");
                return Tabla;
            }
            else
            {
                if (Tabla.Rows.Count > 0)
                {
                    return Tabla;
                }
                else
                {
                    Tabla = new DataTable("tbl_bodegas");
                    return Tabla;
                }
            }
        }

        /// <summary>
        /// Lists the payment receipts registered by the given user that are still pending deposit
        /// and active. Receipts paid in cash or by a non-postdated cheque qualify, unless they are
        /// already recorded in the deposit table.
        /// </summary>
        public DataTable Depositos(string ruc)
        {
            ruc = EscaparLiteralSql(ruc);
            // A receipt counts as deposited when its secuencial concatenated with its orden
            // appears among dep_secuencial plus dep_orden, with a null dep_orden read as empty.
            // For example, secuencial 120 with orden 3 matches the key "1203". Empty cheque
            // numbers are shown as NA and a null orden as 0. Only receipts registered on or after
            // a fixed date are listed, ordered by secuencial.
            string sql1 = @"SELECT distinct rrp_secuencial, rrp_fecha_registro, rrp_ruc_cliente, rrp_nombre_cliente, rrp_valor_acobrar, rrp_tipo_pago, case rrp_nro_cheque when '' then 'NA' else rrp_nro_cheque end rrp_nro_cheque, isnull(rrp_orden, 0) rrp_orden
                           FROM [EasygestionEmpresarial].[dbo].[com_tbl_RegistroReciboPago] rp with(nolock) where 
                          rrp_usuario = '" + ruc+ @"' and rrp_estado_deposito = 'PENDIENTE DEPOSITO' and rrp_estado_secuencial = 'ACTIVO' and ( rrp_tipo_pago = 'EFECTIVO' or (rrp_tipo_pago = 'CHEQUE' and  rrp_posfechado = 'N')) and concat(rrp_secuencial, rrp_orden) not in (
select concat(dep_secuencial, isnull(dep_orden, '')) from [com].[tbl_DepositosRecibosCobro] ) 
and rrp_fecha_registro >= '2022-05-01 00:00'
order by rp.rrp_secuencial";

            DataTable Tabla = EjecturaSQL(sql1, "com_tbl_RegistroReciboPago");

            if (Tabla == null)
            {
                Tabla = new DataTable("com_tbl_RegistroReciboPago");
                return Tabla;
            }
            else
            {
                if (Tabla.Rows.Count > 0)
                {
                    return Tabla;
                }
                else
                {
                    Tabla = new DataTable("com_tbl_RegistroReciboPago");
                    return Tabla;
                }
            }
        }

        /// <summary>
        /// Lists return types joined to the cause whose abbreviation equals the type code, limited
        /// to the abbreviations DCLIEXP and DCLIPN.
        /// </summary>
        public DataTable TipoDevoluciones()
        {
            string sql1 = @"
                            select tp.tipo, tp.descripcion as tipo_descripcion, tipo_mov, tp.estado as estado_tipo, porcentaje,
                            tc.tipo_causa, tc.descripcion as tipo_causa_descripcion, abreviatura as causa_abreviatura, tc.estado as causa_estado
                            from tbl_tipodevclientes tp(nolock)
                            inner join tbl_tipocausa tc(nolock) on tp.tipo = tc.abreviatura
							where abreviatura in ('DCLIEXP','DCLIPN')
                            ";
            DataTable Tabla = EjecturaSQL(sql1, "tbl_tipodevclientes");

            if (Tabla == null)
            {
                Tabla = new DataTable("tbl_tipodevclientes");
                return Tabla;
            }
            else
            {
                if (Tabla.Rows.Count > 0)
                {
                    return Tabla;
                }
                else
                {
                    Tabla = new DataTable("tbl_tipodevclientes");
                    return Tabla;
                }
            }
        }

        /// <summary>
        /// Returns the distinct lots and expiry dates recorded for the given product codes, taken
        /// from both the current and the historical lot tables.
        /// </summary>
        public DataTable CargarLotesArticulos(String articulos)
        {
            // ListaLiteralesSql turns the comma-separated codes into quoted literals for both IN
            // clauses. UNION then drops rows that appear in both tables.
            articulos = ListaLiteralesSql(articulos);
            string sql1 = @"
                            SELECT distinct 
                            a.codigo, lt.rfl_lote, rfl_fecha_cad
                            FROM EasygestionEmpresarial.[dbo].[RM_RecibirDetalleFacturaLote] lt with(nolock) 
                            inner join EasygestionEmpresarial.[dbo].tbl_articulos a with(nolock) on a.codigo = lt.rfl_codigo
                            where
                            a.codigo in (" + articulos + @")union 
SELECT distinct 
a.codigo, lt.rfl_lote, rfl_fecha_cad
FROM EasyGestionHistorico.[dbo].[RM_RecibirDetalleFacturaLote_1] lt with(nolock) 
inner join EasygestionEmpresarial.[dbo].tbl_articulos a with(nolock) on a.codigo = lt.rfl_codigo
where a.codigo in (" + articulos + @")";
            DataTable Tabla = EjecturaSQL(sql1, "RM_RecibirDetalleFacturaLote");

            if (Tabla == null)
            {
                Tabla = new DataTable("RM_RecibirDetalleFacturaLote");
                return Tabla;
            }
            else
            {
                if (Tabla.Rows.Count > 0)
                {
                    return Tabla;
                }
                else
                {
                    Tabla = new DataTable("RM_RecibirDetalleFacturaLote");
                    return Tabla;
                }
            }
        }

        /// <summary>
        /// Finds pending documents of type R for the client and document number and returns the
        /// unpaid balance, valor_apagar - valor_pagado, as total_factura. For example, 150 due with
        /// 40 paid gives 110.
        /// </summary>
        public DataTable BuscarNotaCredito(String id_cliente,String numero_factura)
        {
            id_cliente = EscaparLiteralSql(id_cliente);
            numero_factura = EscaparLiteralSql(numero_factura);
            string sql1 = @"select numero_factura,(valor_apagar-valor_pagado) as total_factura, fecha_documento from tbl_cxpagar (nolock) where tipo_documento='R' and estado='P' and  numero_factura='" + numero_factura + @"' AND numero_idcliente='"+id_cliente+"'";
            DataTable Tabla = EjecturaSQL(sql1, "tbl_maestrofact");

            // A failed or empty lookup returns a column-less table named tab_nc, not the name
            // passed to EjecturaSQL.
            if (Tabla == null)
            {
                Tabla = new DataTable("tab_nc");
                return Tabla;
            }
            else
            {
                if (Tabla.Rows.Count > 0)
                {
                    return Tabla;
                }
                else
                {
                    Tabla = new DataTable("tab_nc");
                    return Tabla;
                }
            }
        }

        /// <summary>
        /// Sends a collection notice without storing payment records and returns a readable message
        /// describing the outcome.
        /// </summary>
        public string enviaremail_cobros_singuardar(string emailusu, string emailusu1, string cabecera, string contenido, DataTable datos)
        {
            try
            {
                GeneraGuiaEasyTini.ADEnvioCorreo ADEnvio = new GeneraGuiaEasyTini.ADEnvioCorreo();
                ADEnvio.UsuarioCorreo = "avisos.cobros@distribuidora.example";
                ADEnvio.ClaveCorreo = "CLAVE_CORREO_PLACEHOLDER";
                ADEnvio.servidorcorreos = "";
                string emailenvio = "avisos.cobros@distribuidora.example";
                try
                {
                    // EnviarCorreo signals success by returning "OK". Any other string is treated
                    // as error text and returned after the error heading.
                    string resultado = ADEnvio.EnviarCorreo(emailenvio, emailusu, emailusu1, cabecera, contenido, "");
                    if (resultado.Equals("OK"))
                    {
                        // Semicolon-separated address lists are shown one address per line.
                        return "Se envio Correctamente el Correo a los siguientes emails:\n" + emailusu.Replace(";", "\n") + emailusu1.Replace(";", "\n");
                    }
                    else
                    {
                        return "Error al enviar el correo\n" + resultado;
                    }
                }
                catch
                {
                    // If the first send throws, one retry is made from a different sender account
                    // with no copy recipients. Its success message then lists only the main
                    // recipients.
                    try
                    {
                        String resultado = ADEnvio.EnviarCorreo("sistemas.cobros@distribuidora.example", emailusu, "", cabecera, contenido, "");
                        if (resultado.Equals("OK"))
                        {
                            return "Se envio Correctamente el Correo a los siguientes emails:\n" + emailusu.Replace(";", "\n");
                        }
                        else
                        {
                            return "Error al enviar el correo\n" + resultado;
                        }
                    }
                    catch (SmtpFailedRecipientsException ex)
                    {
                        // Only SmtpFailedRecipientsException is caught here. Any other exception
                        // from the retry reaches the outer catch and is returned as "Error: "
                        // followed by its message.
                        return "Error al enviar el correo\n" + ex.Message;
                    }
                }
            }
            catch (Exception e)
            {
                return "Error: " + e.Message;
            }
        }

        /// <summary>
        /// Saves the payment rows in datos through Insertar_RegistrosPagos. Only if that returns
        /// "OK" does it email the collection notice; when saving fails, nothing is sent.
        /// </summary>
        public string enviaremail_cobros(string emailusu,string emailusu1, string cabecera, string contenido, DataTable datos)
        {
            try
            {
                //guarda los datos en la tabla antes de enviar el correo
                String guarda_reg=Insertar_RegistrosPagos(datos);
                if (guarda_reg == "OK")
                {
                  GeneraGuiaEasyTini.ADEnvioCorreo ADEnvio = new GeneraGuiaEasyTini.ADEnvioCorreo();
                    ADEnvio.UsuarioCorreo = "avisos.cobros@distribuidora.example";
                    ADEnvio.ClaveCorreo = "CLAVE_CORREO_PLACEHOLDER";
                    ADEnvio.servidorcorreos = "";
                    string emailenvio = "avisos.cobros@distribuidora.example";
                    try
                    {
                        //no enviar si esta en cada email
                        if (emailusu1.Contains(emailusu))
                        {
                            // When the main recipient also appears in the copy list, its entry
                            // followed by ";" is removed there so that address gets one message.
                            // An entry without a trailing semicolon is not removed.
                            emailusu1 = emailusu1.Replace(emailusu + ";", "");//eliminar en copia        
                        }
                        string resultado = ADEnvio.EnviarCorreo(emailenvio, emailusu, emailusu1, cabecera, contenido, "");
                        if (resultado.Equals("OK"))
                        {
                            // The confirmation lists the copy recipients, not the main one.
                            return "Se envio Correctamente el Correo a los siguientes emails:\n" + emailusu1.Replace(";", "\n");
                        }
                        else
                        {
                            return "Error al enviar el correo\n" + resultado;
                        }
                    }
                    catch
                    {
                        // A send that throws is retried once with exactly the same sender and
                        // recipients.
                        try
                        {
                            String resultado = ADEnvio.EnviarCorreo(emailenvio, emailusu, emailusu1, cabecera, contenido, "");
                            if (resultado.Equals("OK"))
                            {
                                return "Se envio Correctamente el Correo a los siguientes emails:\n" + emailusu1.Replace(";", "\n");
                            }
                            else
                            {
                                return "Error al enviar el correo\n" + resultado;
                            }
                        }
                        catch (SmtpFailedRecipientsException ex)
                        {
                            return "Error al enviar el correo\n" + ex.Message;
                        }
                    }
                }
                else if (guarda_reg == "Error: secuencial duplicado.")
                {
                    // The duplicate-sequence message from Insertar_RegistrosPagos is passed
                    // through unchanged. Any other failure becomes a generic message asking the
                    // user to try again.
                    return guarda_reg;
                }
                else
                {
                    return "Error al insertar en la BDD, Intente nuevamente...";
                }
            }
            catch (Exception e)
            {
                return "Error: " + e.Message;
            }
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a quoted SQL literal; for example,
        /// O'Neil becomes O''Neil. Null comes back as null.
        /// </summary>
        private static string EscaparLiteralSql(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Parses a comma-separated list of bare or single-quoted values and rebuilds it as quoted
        /// SQL literals. Outside quotes, whitespace is dropped and commas split values; inside
        /// quotes, spaces and commas are kept and a doubled quote stands for one quote. For
        /// example, A1, 'B 2','C''D' gives 'A1','B 2','C''D'.
        /// </summary>
        private static string ListaLiteralesSql(string lista)
        {
            // Null, empty or blank input is returned unchanged rather than as an empty literal.
            if (String.IsNullOrWhiteSpace(lista))
            {
                return lista;
            }
            List<string> valores = new List<string>();
            StringBuilder actual = new StringBuilder();
            // entreComillas records whether the scan is inside a quoted value, which decides how
            // commas, spaces and quotes are read.
            bool entreComillas = false;
            for (int i = 0; i < lista.Length; i++)
            {
                char c = lista[i];
                if (c == '\'')
                {
                    // Inside a quoted value, a quote followed by another quote is an escaped
                    // quote: one quote is kept and the second is skipped.
                    if (entreComillas && i + 1 < lista.Length && lista[i + 1] == '\'')
                    {
                        actual.Append('\'');
                        i++;
                    }
                    else
                    {
                        // Any other quote opens or closes a quoted section. An unmatched quote
                        // makes the rest of the input read as quoted.
                        entreComillas = !entreComillas;
                    }
                }
                else if (c == ',' && !entreComillas)
                {
                    valores.Add(actual.ToString());
                    actual.Clear();
                }
                else if (entreComillas || !Char.IsWhiteSpace(c))
                {
                    // Unquoted whitespace is dropped even between characters, so A 1 becomes A1.
                    actual.Append(c);
                }
            }
            // The last value is added after the loop, so a trailing comma yields an extra empty
            // literal: "A," becomes 'A',''.
            valores.Add(actual.ToString());
            // Each value is escaped again before quoting, so quotes recovered from the input come
            // out doubled.
            return String.Join(",", valores.Select(v => "'" + EscaparLiteralSql(v) + "'"));
        }
    }
}
