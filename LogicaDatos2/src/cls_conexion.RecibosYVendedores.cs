/*
 * Data access for payment receipts, vendors and deposits, plus sending notification emails, built
 * on the shared connection and the EjecturaSQL helper of cls_conexion. Most lookups build SQL text
 * with every value passed through EscaparComillas. They return null when an exception is caught,
 * and an empty named DataTable when nothing matches, so callers can tell a failure from "not
 * found". InsertarDepositos and Insertar_RegistrosPagos manage their own transaction on objCon.
 * Each opens objCon itself and always closes it before returning, whether they commit or roll
 * back.
 */
using GeneraGuiaEasyTini;
using LogicaDatos2.ServicioConectadoSAP;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Mail;

namespace LogicaDatos2
{
    public partial class cls_conexion
    {
        /// <summary>
        /// Doubles every single quote so the text can be placed inside a SQL string literal, so
        /// O'Neil becomes O''Neil. A null value becomes an empty string.
        /// </summary>
        private static string EscaparComillas(object valor)
        {
            return valor == null ? "" : valor.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Turns a comma-separated list into a quoted SQL IN list. Each item is trimmed, one pair
        /// of surrounding quotes is removed, blanks are dropped, and the item is escaped. For
        /// example " 'a' , b,,O'Neil" gives "'a','b','O''Neil'". A null list yields an empty
        /// string.
        /// </summary>
        private static string ListaEntreComillas(string lista)
        {
            var valores = (lista ?? "").Split(',')
                .Select(v => v.Trim())
                .Select(v => v.Length >= 2 && v.StartsWith("'") && v.EndsWith("'") ? v.Substring(1, v.Length - 2) : v)
                .Where(v => v.Length > 0)
                .Select(v => "'" + EscaparComillas(v) + "'");
            return string.Join(",", valores);
        }

        /// <summary>
        /// Sends a plain notification through ADEnvioCorreo and returns a message for the user
        /// instead of throwing. On success the message lists the recipients in emailusu1, which is
        /// split on ';' into one address per line.
        /// </summary>
        public string enviarEmailDevoluciones(string emailusu, string emailusu1, string cabecera, string contenido)
        {
            try
            { //servidor de correos privado
                ADEnvioCorreo envioCorreo = new ADEnvioCorreo();
                envioCorreo.servidorcorreos = ""; //---detalle llena por defetcto
                envioCorreo.UsuarioCorreo = "notificaciones@empresa.example"; // -→:correo que envía el email
                envioCorreo.ClaveCorreo = "<CLAVE_CORREO>"; //-→: password del email q envía
                string emailusu2 = "notificaciones@empresa.example";//correo de notificaciones
                // The first attempt is wrapped so that any exception causes exactly one identical
                // retry. On the retry, only SmtpFailedRecipientsException is turned into a message
                // here. Any other exception reaches the outer catch and comes back as "Error: "
                // plus its message.
                try
                {
                    string resp = envioCorreo.EnviarCorreo(emailusu2, emailusu, emailusu1, cabecera, contenido, "");//
                    return resp.Equals("OK") ? "Se envio Correctamente el Correo a los siguientes emails:\n" + emailusu1.Replace(";", "\n") : "Error al enviar el correo\n" + resp;
                }
                catch
                {
                    try
                    {
                        string resp = envioCorreo.EnviarCorreo(emailusu2, emailusu, emailusu1, cabecera, contenido, "");
                        return resp.Equals("OK") ? "Catch | Se envio Correctamente el Correo a los siguientes emails:\n" + emailusu1.Replace(";", "\n") : "Error al enviar el correo\n" + resp;
                    }
                    catch (System.Net.Mail.SmtpFailedRecipientsException ex)
                    {
                        return "Error al enviar el correo\n" + ex.Message;
                    }
                }
            }
            catch (Exception ex) { return "Error: " + ex.Message; }
        }
        /// <summary>
        /// Same send-and-retry flow as enviarEmailDevoluciones, but with attachments. Each
        /// dictionary entry is written to the application base directory, using the key as the file
        /// name, and the list of those paths is passed to EnviarCorreoFiles.
        /// </summary>
        public string enviarEmailDevolucionesFile(string emailusu, string emailusu1, string cabecera, string contenido,
            Dictionary<string, Byte[]> stream)
        {
            string rutaArchivo = "";
            List<String> stringPath = new List<String>();
            try
            {
                // Any existing file with the same name is deleted before writing. If writing
                // throws, the empty catch stops the loop silently, and the paths already collected
                // are still sent.
                foreach (KeyValuePair<string, byte[]> entry in stream)
                {
                    rutaArchivo = AppDomain.CurrentDomain.BaseDirectory + entry.Key;
                    stringPath.Add(rutaArchivo);
                    if (File.Exists(rutaArchivo))
                    {
                        File.Delete(rutaArchivo);
                    }
                    File.WriteAllBytes(rutaArchivo, entry.Value);
                }

            }
            catch (Exception) { }
            try
            { //servidor de correos privado
                ADEnvioCorreo envioCorreo = new ADEnvioCorreo();
                envioCorreo.servidorcorreos = ""; //---detalle llena por defetcto
                envioCorreo.UsuarioCorreo = "notificaciones@empresa.example"; // -→:correo que envía el email
                envioCorreo.ClaveCorreo = "<CLAVE_CORREO>"; //-→: password del email q envía
                string emailusu2 = "notificaciones@empresa.example";//correo de notificaciones
                try
                {
                    // A fixed supervisor address is appended to the recipient list. This happens
                    // before the first attempt, so the retry reuses the list that already contains
                    // it and the address is not added twice. It also appears in the success
                    // message.
                    emailusu1 += ";supervisor@empresa.example"; 
                    string resp = envioCorreo.EnviarCorreoFiles(emailusu2, emailusu, emailusu1, cabecera, contenido, stringPath);//
                    return resp.Equals("OK") ? "Se envio Correctamente el Correo a los siguientes emails:\n" + emailusu1.Replace(";", "\n") : "Error al enviar el correo\n" + resp;
                }
                catch
                {
                    try
                    {
                        string resp = envioCorreo.EnviarCorreoFiles(emailusu2, emailusu, emailusu1, cabecera, contenido, stringPath);
                        return resp.Equals("OK") ? "Se envio Correctamente el Correo a los siguientes emails:\n" + emailusu1.Replace(";", "\n") : "Error al enviar el correo\n" + resp;
                    }
                    catch (System.Net.Mail.SmtpFailedRecipientsException ex)
                    {
                        return "Error al enviar el correo\n" + ex.Message;
                    }
                }
            }
            catch (Exception ex) { return "Error: " + ex.Message; }
        }
        /// <summary>
        /// Looks up vendor rows by exact name. It returns an empty table named "tab_nc" when there
        /// is no match, and null on an exception.
        /// </summary>
        public DataTable CodigoVendedor(string nombrevendedor)
        {
            DataTable dt_vendedor = new DataTable("tab_v");
            try
            {
                string sql = "select * from tbl_vendedores where nombre_vendedor='" + EscaparComillas(nombrevendedor) + "'";
                dt_vendedor = EjecturaSQL(sql, "tbl_vendedores");
                if (dt_vendedor == null || dt_vendedor.Rows.Count <= 0)
                    dt_vendedor = new DataTable("tab_nc");
                return dt_vendedor;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Finds the name and email of the vendor linked to a login user, joining vendors to
        /// com_vendedores_bajar on codigo_vendedor. Rows with a null usuario are excluded. It
        /// returns an empty table when there is no match, and null on an exception.
        /// </summary>
        public DataTable EmailVendedor(string nombreUsuario)
        {
            DataTable dt_vendedor = new DataTable("tbl_vendedores");
            try
            {
                string sql = @"select nombre_vendedor, email_vendedor from tbl_vendedores as v (nolock) 
inner join [dbo].[com_vendedores_bajar] cv(nolock) on v.codigo_vendedor = cv.codigo_vendedor
where usuario is not null and usuario = '" + EscaparComillas(nombreUsuario) + @"'";
                dt_vendedor = EjecturaSQL(sql, "tbl_vendedores");
                if (dt_vendedor == null || dt_vendedor.Rows.Count <= 0)
                    dt_vendedor = new DataTable("tbl_vendedores");
                return dt_vendedor;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Returns contact data for one or more vendor codes, given as a comma-separated list and
        /// quoted by ListaEntreComillas. The left join keeps vendors that have no account
        /// executive; their executive columns are null.
        /// </summary>
        public DataTable DatosVendedor(string codigovendedor)
        {
            DataTable dt_vendedor = new DataTable("tab_v");
            try
            {
                string sql = "select codigo_vendedor,nombre_vendedor,email_vendedor," +
                    "descripcion as ejecutivocuenta,email as emailejecutivo,nombrecorto, ecc_telefono, ecc_extencion from tbl_vendedores as v (nolock) " +
                    "left join tbl_ejecutivo_cuenta_clientes as cc (nolock) " +
                    "on codigo_ejecutivo_cuenta=id_ejecutivo_cuenta_clientes " +
                    "where codigo_vendedor in (" + ListaEntreComillas(codigovendedor) + ")"; 
                dt_vendedor = EjecturaSQL(sql, "tbl_vendedores");
                if (dt_vendedor == null || dt_vendedor.Rows.Count <= 0)
                    dt_vendedor = new DataTable("tab_nc");
                return dt_vendedor;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Returns the trimmed email of the first client row that matches the id. It returns an
        /// empty string when there is no match. On an exception it returns the exception message,
        /// so a non-email string can come back.
        /// </summary>
        public string MailCliente(string numero_idcliente)
        {
            string email = "";
            string sql = "";
            try
            {
                sql = "select *from tbl_clientes where numero_idcliente='" + EscaparComillas(numero_idcliente) + "'";
                DataTable dt_me = EjecturaSQL(sql, "tbl_clientes");
                if (dt_me != null && dt_me.Rows.Count > 0)
                    email = dt_me.Rows[0]["email"].ToString().Trim();

                return email;
            }
            catch (Exception ex) { return ex.Message; }
        }
        /// <summary>
        /// Records deposit rows and updates the deposit state of the related receipts, all in one
        /// transaction on objCon. recibosPendientes is a comma-separated list of receipt numbers
        /// that must be marked as still pending. It returns "OK", or "ERROR: " plus the message
        /// after rolling everything back.
        /// </summary>
        public string InsertarDepositos(DataTable dttabla, string recibosPendientes)
        {
            // objCon is closed first if it is open, so the transaction always starts on a freshly
            // opened connection.
            if (objCon.State == ConnectionState.Open)
                objCon.Close();
            objCon.Open();
            SqlTransaction tran = objCon.BeginTransaction("sqlgrabaract");
            SqlCommand comando;
            try
            {
                comando = new SqlCommand();
                comando.Transaction = tran;
                comando.Connection = objCon;
                string sql = "";
                // The list is split on commas without trimming. A receipt matches below only if
                // its text is identical, so "100, 101" matches 100 but not 101.
                var recibosNoRegistrados = recibosPendientes.Split(',').ToList();
                var listaRecibos = new List<string>();
                var listaRecibosRegistrados = new List<RecibosModel>();

                foreach (DataRow fila in dttabla.Rows)
                {
                    // Column positions in each row: 0 is the receipt number, 1 the RUC, 2 the
                    // names, 3 the value, 4 goes to dep_banco, 6 the account, 7 the document, 8
                    // the date and 9 the order. The receipt number is what links the deposit to
                    // com_tbl_RegistroReciboPago.
                    var depSecuencial = fila[4].ToString();
                    var depCuenta = fila[6].ToString();

                    sql = @"

                                INSERT INTO [com].[tbl_DepositosRecibosCobro]
                                           ([dep_secuencial]
                                           ,[dep_ruc]
                                           ,[dep_nombres]
                                           ,[dep_valor]
                                           ,[dep_banco]
                                           ,[dep_cuenta]
                                           ,[dep_documento]
                                           ,[dep_fecha]
                                           ,[dep_fecha_registro]
                                           ,[dep_orden])
                                     VALUES
                                           ('" + EscaparComillas(fila[0]) + @"'
                                           ,'" + EscaparComillas(fila[1]) + @"'
                                           ,'" + EscaparComillas(fila[2]) + @"'
                                           ,@valor
                                           ,'" + EscaparComillas(depSecuencial) + @"'
                                           ,'" + EscaparComillas(depCuenta) + @"'
                                           ,@documento
                                           ,CONVERT(VARCHAR, '" + EscaparComillas(fila[8]) + @"', 101)
                                           ,getdate()
                                           ,@orden
                                            ) ";
                    comando.CommandText = sql;
                    // The same command object is reused for every statement, so the parameters
                    // from the previous row must be cleared before the new ones are added.
                    comando.Parameters.Clear();
                    comando.Parameters.AddWithValue("@valor", fila[3]);
                    comando.Parameters.AddWithValue("@documento", fila[7]);
                    comando.Parameters.AddWithValue("@orden", fila[9]);
                    comando.ExecuteNonQuery();
                    listaRecibos.Add(fila[0].ToString());

                    var sqlPendiente = "";
                    // The pending update runs right after this row's insert, without clearing
                    // parameters, so @orden still holds this row's order. Only that order's line
                    // of the receipt is marked PENDIENTE DEPOSITO.
                    if (recibosNoRegistrados.FirstOrDefault(x => x == fila[0].ToString()) != null)
                    {
                        sqlPendiente = @" update [ZalvenorEmpresarial].[dbo].[com_tbl_RegistroReciboPago]  set rrp_estado_deposito = 'PENDIENTE DEPOSITO' where rrp_secuencial = '" + EscaparComillas(fila[0]) + "' and rrp_orden = @orden";
                        comando.CommandText = sqlPendiente;
                        comando.ExecuteNonQuery();
                    }
                }

                // A receipt with several orders appears once per row, so duplicates are removed
                // before the completeness check runs once per receipt.
                listaRecibos = listaRecibos.Distinct().ToList();

                // Reads, within the same transaction, every cash or non-postdated cheque
                // registration after a fixed registration date, left-joined to deposits on both
                // receipt number and order. A registration line with no deposit yet gets a null
                // dep_secuencial.
                sql = @"


select rc.rrp_secuencial, de.dep_secuencial  from [ZalvenorEmpresarial].[dbo].[com_tbl_RegistroReciboPago]  rc(nolock)
left join [com].[tbl_DepositosRecibosCobro] de with(nolock) on rc.rrp_secuencial = de.dep_secuencial and rc.rrp_orden = de.dep_orden
where (rrp_tipo_pago = 'EFECTIVO' OR (rrp_tipo_pago = 'CHEQUE' and rrp_posfechado = 'N'))
and rrp_fecha_registro > '2022-04-01 00:00' order by rrp_fecha_registro desc


" +
"";
                comando.CommandText = sql;
                SqlDataReader reader = comando.ExecuteReader();
                var tableRecibos = new DataTable();
                tableRecibos.Load(reader);

                if (tableRecibos.Rows != null)
                {
                    foreach (DataRow row in tableRecibos.Rows)
                    {
                        var recibo = new RecibosModel();
                        recibo.rrp_secuencial = row[0].ToString();
                        // A null from the left join arrives as DBNull, which converts to "". So ""
                        // here means the registration line has no deposit.
                        recibo.dep_secuencial = row[1] == null ? "" : row[1].ToString();

                        listaRecibosRegistrados.Add(recibo);
                    }
                }

                foreach (var item in listaRecibos)
                {
                    // A receipt is marked complete only when none of its registration lines lacks
                    // a deposit. Example: receipt 100 has orders 1 and 2, and this call deposited
                    // only order 1. The line for order 2 still has "", the count is 1, and 100 is
                    // not marked. A receipt whose lines are all outside the query filter counts 0
                    // and is marked.
                    var valor = listaRecibosRegistrados.Where(x => x.rrp_secuencial == item && x.dep_secuencial == "").Count();
                    if (valor == 0)
                    {
                        var sqlCompleto = @" update [ZalvenorEmpresarial].[dbo].[com_tbl_RegistroReciboPago]  set rrp_estado_deposito = 'REGISTRO COMPLETO' where rrp_secuencial = '" + EscaparComillas(item) + "'";
                        comando.CommandText = sqlCompleto;
                        comando.ExecuteNonQuery();
                    }
                }

                // Inserts, pending marks and completion marks are committed together. A failure
                // anywhere before this point undoes all of them in the catch.
                tran.Commit();
                objCon.Close();
                return "OK";
            }
            catch (Exception ex)
            {
                tran.Rollback();
                objCon.Close();
                return "ERROR: " + ex.Message;
            }
        }
        /// <summary>
        /// Inserts all lines of one payment receipt in a single transaction, but only if no
        /// registration with that receipt number exists yet. It returns "OK", "Error: secuencial
        /// duplicado." or "ERROR: " plus a message.
        /// </summary>
        public string Insertar_RegistrosPagos(DataTable dttabla)
        {
            // The shared connection is closed before the duplicate lookup. It is reopened only
            // when the insert actually proceeds.
            objCon.Close();
            SqlTransaction tran = null;
            string sql = "";
            string error = "";
            try
            {
                sql = "select * from com_tbl_RegistroReciboPago ";
                // Only the first row's receipt number (position 16) is checked, because all rows
                // are expected to share it. If the table is empty, no WHERE clause is added, so
                // any existing registration makes the call report a duplicate.
                foreach (DataRow fila in dttabla.Rows)
                {
                    sql += "where rrp_secuencial='" + EscaparComillas(fila[16]) + "'";
                    break;
                }
                DataTable dt_registrados = EjecturaSQL(sql, "com_tbl_RegistroReciboPago");
                if (dt_registrados == null)
                    error = "Error:";

                // When the lookup returns null, error is "Error:" and execution falls to the else
                // branch, which returns the duplicate message.
                if (error != "Error:" && dt_registrados.Rows.Count == 0)
                {
                    objCon.Open();
                    tran = objCon.BeginTransaction("sqlgrabaract");
                    SqlCommand comando = new SqlCommand();
                    comando.Transaction = tran;
                    comando.Connection = objCon;
                    foreach (DataRow fila in dttabla.Rows)
                    {
                        // Positions 0 to 18 map in order to the first nineteen columns.
                        // rrp_fecha_registro is filled by GetDate(), so from position 19 onward
                        // each value goes to the next column: 19 is retencion, 22 is validez, 26
                        // is serie_factura, 27 is the order and 28 is the cheque account.
                        sql = @"insert into com_tbl_RegistroReciboPago
            ([rrp_usuario]
           ,[rrp_nombre_usuario]
           ,[rrp_ruc_cliente]
           ,[rrp_nombre_cliente]
           ,[rrp_tipo_pago]
           ,[rrp_nro_documento]
           ,[rrp_nro_nota_devolucion]
           ,[rrp_nro_cheque]
           ,[rrp_nro_cuenta]
           ,[rrp_banco]
           ,[rrp_porcentaje]
           ,[rrp_valor_factura]
           ,[rrp_saldo_factura]
           ,[rrp_valor_acobrar]
           ,[rrp_fecha_pago]
           ,[rrp_observacion]
           ,[rrp_secuencial]
           ,[rrp_estado_secuencial]
           ,[rrp_observaciones_recibo]
           ,[rrp_fecha_registro]
           ,[rrp_retencion]
           ,[rrp_autorizacion]
           ,[rrp_impuesto]
           ,[rrp_validez]
           ,[rrp_nomenclatura]
           ,[rrp_posfechado]
           ,[rrp_estado_deposito]
           ,[rrp_serie_factura]
           ,[rrp_orden]
           ,[rrp_cuenta_cheque]
)                           
 values('" + EscaparComillas(fila[0]) + "','" + EscaparComillas(fila[1]) + "','" + EscaparComillas(fila[2]) + "','" + EscaparComillas(fila[3]) + "','" + EscaparComillas(fila[4]) + "','" + EscaparComillas(fila[5]) + "','" + EscaparComillas(fila[6])
                  + "','" + EscaparComillas(fila[7]) + "','" + EscaparComillas(fila[8]) + "','" + EscaparComillas(fila[9]) + "','" + EscaparComillas(fila[10]) + "','" + EscaparComillas(fila[11]) + "','" + EscaparComillas(fila[12]) + "','" + EscaparComillas(fila[13]) + "'"
                  + ",CONVERT(VARCHAR, '" + EscaparComillas(fila[14]) + "', 101),'" + EscaparComillas(fila[15]) + "','" + EscaparComillas(fila[16]) + "','" + EscaparComillas(fila[17]) + "','" + EscaparComillas(fila[18])
                  + "',GetDate(),'" + EscaparComillas(fila[19]) + "','" + EscaparComillas(fila[20]) + "','" + EscaparComillas(fila[21]) + "',CONVERT(VARCHAR, '" + EscaparComillas(fila[22]) + "', 101),'" + EscaparComillas(fila[23]) + "'"
                  + ",'" + EscaparComillas(fila[24]) + "','" + EscaparComillas(fila[25]) + "','" + EscaparComillas(fila[26]) + "', @orden, '" + EscaparComillas(fila[28]) + "' ) ";
                        comando.CommandText = sql;
                        comando.Parameters.Clear();
                        // A blank order is stored as "0" so that rrp_orden always has a value.
                        comando.Parameters.AddWithValue("@orden", fila[27].ToString() == "" ? "0" : fila[27]);
                        comando.ExecuteNonQuery();
                    }

                    tran.Commit();
                    objCon.Close();
                    return "OK";
                }
                else
                {
                    // No transaction was opened on this path, so the method can return without
                    // rolling back or closing anything.
                    error = "Error: secuencial duplicado.";
                    return error;
                }
            }
            catch (Exception ex)
            {
                if (tran != null)
                    tran.Rollback();
                objCon.Close();
                return "ERROR: " + ex.Message;
            }
        }
        /// <summary>
        /// Lists the active receipt number ranges assigned to a vendor user, identified by
        /// usuario_vendedor. It returns an empty table when there are none, and null on an
        /// exception.
        /// </summary>
        public DataTable SecuencialesVendedor(string codigovendedor, string usuario_vendedor)
        {
            DataTable dt_secuencial = new DataTable("tab_s");
            try
            {
                string sql = "select asr_id_recibo, asr_secuencial_inicial, asr_secuencial_final " +
                    " from com_tbl_AdministracionSecuencialRecibos with(nolock) ";
                sql += "where asr_usuario_vendedor='" + EscaparComillas(usuario_vendedor) + "' and asr_estado_secuencial='ACTIVO'";
                dt_secuencial = EjecturaSQL(sql, "com_tbl_AdministracionSecuencialRecibos");
                if (dt_secuencial == null || dt_secuencial.Rows.Count <= 0)
                    dt_secuencial = new DataTable("tab_s");
                return dt_secuencial;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Returns every registration line of one receipt for one user. It returns an empty table
        /// named "tab_s" when there are none, and null on an exception.
        /// </summary>
        public DataTable RecuperarCorreo(string secuencial, string usuario)
        {
            DataTable dt_secuencial = new DataTable("correo");
            try
            {
                string sql = "select * from com_tbl_RegistroReciboPago ";
                sql += "where rrp_secuencial='" + EscaparComillas(secuencial) + "' and rrp_usuario='" + EscaparComillas(usuario) + "'";
                dt_secuencial = EjecturaSQL(sql, "com_tbl_RegistroReciboPago");
                if (dt_secuencial == null || dt_secuencial.Rows.Count <= 0)
                    dt_secuencial = new DataTable("tab_s");
                return dt_secuencial;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Sums the amount to collect over a receipt's lines for a user. Because SUM has no GROUP
        /// BY, a successful query gives exactly one row with one unnamed column. That value is
        /// DBNull when no lines match.
        /// </summary>
        public DataTable ObtenerTotal(string secuencial, string usuario)
        {
            DataTable dt_secuencial = new DataTable("correo");
            try
            {
                string sql = "select sum(rrp_valor_acobrar) from com_tbl_RegistroReciboPago ";
                sql += "where rrp_secuencial='" + EscaparComillas(secuencial) + "' and rrp_usuario='" + EscaparComillas(usuario) + "'";
                dt_secuencial = EjecturaSQL(sql, "com_tbl_RegistroReciboPago");
                if (dt_secuencial == null || dt_secuencial.Rows.Count <= 0)
                    dt_secuencial = new DataTable("tab_s");
                return dt_secuencial;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Lists each receipt number registered by a user once, in ascending order. It returns an
        /// empty table when the user has none, and null on an exception.
        /// </summary>
        public DataTable ObtenerSecuenciales(string usuario)
        {
            DataTable dt_secuencial = new DataTable("correo");
            try
            {
                string sql = "select distinct(rrp_secuencial) from com_tbl_RegistroReciboPago ";
                sql += "where rrp_usuario='" + EscaparComillas(usuario) + "' order by rrp_secuencial asc";
                dt_secuencial = EjecturaSQL(sql, "com_tbl_RegistroReciboPago");
                if (dt_secuencial == null || dt_secuencial.Rows.Count <= 0)
                    dt_secuencial = new DataTable("tab_s");
                return dt_secuencial;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Lists each user who has registered receipts once, in ascending order.
        /// </summary>
        public DataTable ObtenerUsuarios()
        {
            DataTable dt_usuarios = new DataTable("correo");
            try
            {
                string sql = "select distinct(rrp_usuario) from com_tbl_RegistroReciboPago ";
                sql += "order by rrp_usuario asc";
                dt_usuarios = EjecturaSQL(sql, "com_tbl_RegistroReciboPago");
                if (dt_usuarios == null || dt_usuarios.Rows.Count <= 0)
                    dt_usuarios = new DataTable("tab_s");
                return dt_usuarios;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Returns the last sequence number used in the vendor user's active range, as text. It
        /// returns "" when there is no active range or the query returns null, and the exception
        /// message on failure.
        /// </summary>
        public string SecuencialAsignado(string usuario_vendedor)
        {
            DataTable dt_codigo = new DataTable("tab_sa");
            string resultado = "";
            int puntero = 0;
            try
            {
                string Sql_sta = "select  asr_ultima_secuencia as secuencial from" +
                    " com_tbl_AdministracionSecuencialRecibos where asr_usuario_vendedor='" + EscaparComillas(usuario_vendedor) + "' and asr_estado_secuencial='ACTIVO'";
                dt_codigo = EjecturaSQL(Sql_sta, "com_tbl_AdministracionSecuencialRecibos");

                if (dt_codigo == null) return resultado;

                if (dt_codigo.Rows.Count != 0)
                {
                    // When more than one active range exists, only the first row returned is used.
                    resultado = dt_codigo.Rows[puntero]["secuencial"].ToString();
                    return resultado;
                }
                else
                    return resultado;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        /// <summary>
        /// Voiding a receipt number is done by inserting its registration rows through
        /// Insertar_RegistrosPagos. A receipt number that is already registered therefore cannot be
        /// voided.
        /// </summary>
        public string AnularSecuencial(DataTable datos)
        {
            try
            {
                string result = Insertar_RegistrosPagos(datos);
                // "OK" and the duplicate message are passed through unchanged. Any other result,
                // including a rolled-back "ERROR: ..." message, is replaced by a generic retry
                // message.
                if (result == "OK")
                    return result;
                else if (result == "Error: secuencial duplicado.")
                    return result;
                else
                    return "Error al insertar en la BDD, Intente nuevamente...";
            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;
            }
        }
        /// <summary>
        /// Fetches the headers of the returns whose numbers are referenced by the debtor entries
        /// that match document, year and client, reading across databases. The query result is
        /// returned as is, with no empty-table substitution, and null on an exception.
        /// </summary>
        public DataTable ObtenerDevolucionNotaCredito(string idDocumento, string anio, string cliente)
        {
            DataTable datoscabecera = new DataTable("tbl_DevolucionesComercial_cab");
            try
            {
                string sql = @"SELECT * FROM [ZalvenorEmpresarial].[com].[tbl_DevolucionesComercial_cab] 
WHERE dev_numero_devolucion IN(SELECT dep_nc_devolucion FROM[ITE_IntegradorSap].[conta].[tbl_DeudoresPartidas] 
WHERE dep_nro_documento = '" + EscaparComillas(idDocumento) + "' AND dep_anio = '" + EscaparComillas(anio) + "' AND dep_cliente = '" + EscaparComillas(cliente) + "')";
                datoscabecera = EjecturaSQL(sql, "tbl_DevolucionesComercial_cab");
                return datoscabecera;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Pairs a receipt number with its matched deposit number. The deposit number is "" when
        /// the registration line has no deposit.
        /// </summary>
        public class RecibosModel
        {
            public string rrp_secuencial { get; set; }
            public string dep_secuencial { get; set; }
        }
        /// <summary>
        /// Fetches bonus rules for the given article codes, ordered by nivel_bonificacion. The rows
        /// of dt_codigosArticulos must have a "codigo" column. There is no try/catch here.
        /// </summary>
        public DataTable VerificarBonificacionMatriz(DataTable dt_codigosArticulos)
        {
            string Codigos = "";
            foreach (DataRow item in dt_codigosArticulos.Rows)
            {
                Codigos = Codigos + string.Format("'{0}', ", EscaparComillas(item["codigo"]));
            }
            if (!string.IsNullOrEmpty(Codigos))
            {
                // The trailing ", " of the last item is removed. For example, codes X1 and O'K
                // give "'X1', 'O''K'".
                Codigos = Codigos.TrimEnd(new char[] { ' ', ',' });
            }
            else
                Codigos = "''";

            // With no codes, the list is "''", so the IN clause is still valid SQL and matches
            // only blank codes.
            string sql = "SELECT * FROM v_com_bajar_bonificaciones with(nolock) where codigo in (" + Codigos + ") order by nivel_bonificacion";
            DataTable dtcabecera = EjecturaSQL(sql, "com_bonificaciones");

            return dtcabecera;
        }
        /// <summary>
        /// Returns the "Version" entry from appSettings, or null when the key is not present.
        /// </summary>
        public string ObtenerVersion()
        {
            string VersionSistema = ConfigurationManager.AppSettings["Version"];
            return VersionSistema;
        }
    }
}
