/*
 * Holds the order-entry database work of cls_conexion: parameterized lookups, a save of a whole
 * DataSet in one transaction, and a dry run of how an order splits on stock. It checks whether an
 * order was already saved, whether a client exists and which articles are in status 'R'. Every
 * query goes through EjecutarConsultaParametrizada, and the save opens and closes the shared
 * objCon itself. The validations and the save answer "OK" on success and a message otherwise.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LogicaDatos2.ServicioConectadoSAP;

namespace LogicaDatos2
{
    public partial class cls_conexion
    {
        /// <summary>
        /// Runs sql with no parameters and names the result tabla, so any value in the query must
        /// already be part of its text.
        /// </summary>
        public DataTable EjecturaSQL(string sql, string tabla)
        {
            return EjecutarConsultaParametrizada(sql, tabla);
        }

        /// <summary>
        /// Saves each table of ds into the table of the same name, in one transaction: a true flag
        /// inserts its rows, a false one updates the rows that the table's primary key finds.
        /// </summary>
        string guardarvariastablas(DataSet ds, bool[] insertar)
        {
            // Open and BeginTransaction come before the try, so a failure in them propagates
            // instead of coming back as a message.
            objCon.Open();
            SqlTransaction transaccion = objCon.BeginTransaction("sqlgrabaract");
            try
            {
                for (int t = 0; t < ds.Tables.Count; t++)
                {
                    DataTable dt = ds.Tables[t];
                    List<string> columnas = dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
                    // Parameters are numbered by column position. For columns A and B this gives
                    // INSERT INTO t ([A],[B]) VALUES (@p0,@p1), or UPDATE t SET [A]=@p0,[B]=@p1
                    // WHERE followed by Sentewhere's condition for each row. insertar needs an
                    // entry for every table, because a short array throws inside the try.
                    string sql = insertar[t]
                        ? "INSERT INTO " + dt.TableName + " ([" + string.Join("],[", columnas) + "]) VALUES (" + string.Join(",", columnas.Select((c, i) => "@p" + i)) + ")"
                        : "UPDATE " + dt.TableName + " SET " + string.Join(",", columnas.Select((c, i) => "[" + c + "]=@p" + i)) + " WHERE ";
                    foreach (DataRow fila in dt.Rows)
                    {
                        SqlCommand objCmd = new SqlCommand(insertar[t] ? sql : sql + Sentewhere(dt, fila), objCon, transaccion);
                        for (int i = 0; i < columnas.Count; i++)
                            objCmd.Parameters.AddWithValue("@p" + i, fila[i]);
                        objCmd.ExecuteNonQuery();
                    }
                }
                transaccion.Commit();
                objCon.Close();
                return "OK";
            }
            catch (Exception ex)
            {
                // A failing row undoes the earlier rows of every table, and the exception text is
                // returned in place of "OK".
                transaccion.Rollback();
                objCon.Close();
                return ex.Message;
            }
        }

        string validarpedido(string total, string usuario, string idcliente, string numeroPedido)
        {
            // Convert.ToDecimal reads total in the current culture and throws, outside any catch,
            // on text that is not a number. When several rows match, the message names the first
            // stored number.
            DataTable dt = EjecutarConsultaParametrizada("SELECT numero_ordenpedido FROM dbo.com_orden_pedidos WHERE numero_idcliente=@cliente AND opd_codigo_oc=@pedido AND usuario_digitador=@usuario AND total=@total", "com_orden_pedidos",
                new SqlParameter("@cliente", idcliente), new SqlParameter("@pedido", numeroPedido), new SqlParameter("@usuario", usuario), new SqlParameter("@total", Convert.ToDecimal(total)));
            if (dt != null && dt.Rows.Count > 0)
                return "El pedido " + numeroPedido + " ya fue guardado con el número " + dt.Rows[0][0];
            return "OK";
        }

        string validarcliente(string idcliente, string tipoid)
        {
            DataTable dt = EjecutarConsultaParametrizada("SELECT numero_idcliente FROM dbo.tbl_clientes WHERE numero_idcliente=@cliente AND tipo_idcliente=@tipo", "tbl_clientes",
                new SqlParameter("@cliente", idcliente), new SqlParameter("@tipo", tipoid));
            if (dt != null && dt.Rows.Count > 0)
                return "OK";
            return "El cliente " + idcliente + " no está registrado";
        }

        String VerificarRestringidos(List<String> codigos)
        {
            // Only joins the codes with commas: ["A1","B2"] gives "A1,B2", an empty list gives ""
            // and a null list throws.
            return String.Join(",", codigos);
        }

        /// <summary>
        /// Of the given comma-separated article codes, the ones in status 'R', comma-separated;
        /// "" when none.
        /// </summary>
        public string ProductosEstadoR(string restringidos)
        {
            // Empty entries are dropped but the others are not trimmed. "A1,,B2" gives two codes
            // and IN (@c0,@c1), while " B2" keeps its space.
            string[] codigos = (restringidos ?? "").Split(',').Where(c => c != "").ToArray();
            if (codigos.Length == 0)
                return "";
            DataTable dt = EjecutarConsultaParametrizada("SELECT codigo FROM dbo.tbl_articulos WHERE status='R' AND codigo IN (" + string.Join(",", codigos.Select((c, i) => "@c" + i)) + ")", "tbl_articulos",
                codigos.Select((c, i) => new SqlParameter("@c" + i, c)).ToArray());
            return dt == null ? "" : string.Join(",", dt.Rows.Cast<DataRow>().Select(r => r["codigo"].ToString()));
        }

        /// <summary>
        /// Runs each line of the order through grabarpedido's stock check in the current execution
        /// mode and saves nothing: every line comes back with its part (PEDIDO when it stays in
        /// the order, FS when it goes pending for lack of stock) and the check's message.
        /// </summary>
        public DataTable SimularParticionPedidos(DataTable pedidoCab, DataTable pedidoDet)
        {
            bool sap = TipoEjecucionFlag("COMERCIALDESCONECTADO");
            bool errorconsultastock = false;
            I42Respuesta StockConectadoR = null;
            // Stock is fetched once for the whole order and only when the flag is set; otherwise
            // ValidarStock gets null.
            DataTable dtstock = sap ? StockSAP(pedidoDet, ref StockConectadoR, ref errorconsultastock) : null;
            // TOP 0 gives an empty table with the columns of com_articulos_sin_stock. ValidarStock
            // may add rows to it, and a rise in its count marks a line as FS.
            DataTable pendientes = EjecturaSQL("SELECT TOP 0 * FROM dbo.com_articulos_sin_stock WITH(NOLOCK)", "com_articulos_sin_stock");
            // The copy keeps the caller's pedidoDet unchanged while the two text columns are
            // added.
            DataTable particion = pedidoDet.Copy();
            particion.TableName = "particion";
            particion.Columns.Add("particion");
            particion.Columns.Add("mensaje");
            foreach (DataRow row in particion.Rows)
            {
                int pendientesAntes = pendientes.Rows.Count;
                row["mensaje"] = ValidarStock(row, sap, errorconsultastock, dtstock, StockConectadoR, ref pendientes, "");
                // A line whose message is not "OK" and that added no pending row gets an empty
                // part.
                row["particion"] = row["mensaje"].Equals("OK") ? "PEDIDO" : pendientes.Rows.Count > pendientesAntes ? "FS" : "";
            }
            return particion;
        }
    }
}
