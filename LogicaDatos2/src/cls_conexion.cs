/*
 * Serves a client over SQL Server through one connection built from four parts, and most methods
 * return null, false or a message string instead of throwing when something fails. The export path
 * checks the folders and the query, checks that the machine is authorized, runs the query, may
 * overwrite article stock with figures from an external SOAP stock service, then writes the table
 * as XML and returns the bytes of a matching ZIP. Other members serve article photos as JPEG,
 * files and listings from a system folder, and order checks for controlled-substance limits,
 * stock, pending rows and totals. There are also lookups for the execution mode and customer
 * credit, and an email sender. Queries are built by joining text, with quoted values passed
 * through TextoSql first.
 */
using Registro_EventLog;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Collections;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using LogicaDatos2.ServicioConectadoSAP;

namespace LogicaDatos2
{
    public partial class cls_conexion
    {
        /// <summary>
        /// Connection parts kept as given; the connection string below is built once from them in
        /// the constructor.
        /// </summary>
        string SERVER, database, USER, PASSWORD;
        private SqlConnection objCon = null;
        private SqlCommand objComand = null;
        /// <summary>
        /// Template whose four placeholders the constructor replaces with the real values.
        /// </summary>
        private string strConexion = "Data Source=@SERVER;Initial Catalog=@BDD;User ID=@USER;Password=@PASSWORD";

        #region Metodos Privados

        /// <summary>
        /// Only builds the connection object and does not open it. Each Replace works on the string
        /// produced by the one before it.
        /// </summary>
        public cls_conexion(string SERVER, string BDD, string USER, string PASSWORD)
        {
            this.SERVER = SERVER;
            this.database = BDD;
            this.USER = USER;
            this.PASSWORD = PASSWORD;

            strConexion = strConexion.Replace("@SERVER", SERVER);
            strConexion = strConexion.Replace("@BDD", BDD);
            strConexion = strConexion.Replace("@USER", USER);
            strConexion = strConexion.Replace("@PASSWORD", PASSWORD);

            objCon = new SqlConnection(strConexion);
        }

        /// <summary>
        /// Opens the shared connection; the bare rethrow keeps the original exception and its stack
        /// trace for the caller.
        /// </summary>
        private void iniciarConexion()
        {
            try
            {
                objCon.Open();
            }
            catch (Exception e)
            {
                throw;
            }
        }
        private void cerrarConexion()
        {
            objCon.Close();
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a quoted SQL literal, for example
        /// O'Neil becomes O''Neil. A null input returns null, which becomes empty text when joined
        /// into a query.
        /// </summary>
        private static string TextoSql(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Tells whether ruta resolves inside carpeta, comparing full paths without regard to case.
        /// </summary>
        internal static bool DentroDeCarpeta(string carpeta, string ruta)
        {
            string baseCompleta = Path.GetFullPath(carpeta);
            // The trailing separator stops a sibling that shares the prefix from passing, so
            // C:\data\archivosX is not treated as inside C:\data\archivos.
            if (!baseCompleta.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseCompleta += Path.DirectorySeparatorChar;
            return Path.GetFullPath(ruta).StartsWith(baseCompleta, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A statement that a client sends runs only when it is one query: it starts with SELECT
        /// and, outside its quoted values, holds no other statement, no comment and no word that
        /// writes, runs a procedure or ends the query.
        /// </summary>
        public static bool EsConsulta(string sql)
        {
            // Each quoted literal is first collapsed to '' so keywords or semicolons inside values
            // are not checked; 'O''Brien' reduces to two empty literals.
            string texto = Regex.Replace(sql ?? "", "'[^']*'", "''");
            // A semicolon is rejected unless only whitespace follows it, so one trailing semicolon
            // is still allowed.
            return Regex.IsMatch(texto, @"^\s*SELECT\b", RegexOptions.IgnoreCase)
                && !Regex.IsMatch(texto, @";(?!\s*$)|--|/\*|\b(INSERT|UPDATE|DELETE|MERGE|DROP|ALTER|CREATE|TRUNCATE|EXEC|EXECUTE|INTO|GRANT|REVOKE|DENY|BACKUP|RESTORE|SHUTDOWN|KILL|DBCC|RECONFIGURE|WAITFOR|OPENROWSET|OPENDATASOURCE|OPENQUERY|BULK|DECLARE|SET|USE|BEGIN|COMMIT|ROLLBACK)\b", RegexOptions.IgnoreCase);
        }

        #endregion

        public DataTable MotivosRetencion()
        {
            try
            {
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        /// <summary>
        /// Returns the zipped XML export of a client query for a given machine, or null when a
        /// check fails, the query fails, or no ZIP is present.
        /// </summary>
        public byte[] archivo(string rootCompleted, string sql, string tabla, string maquina)
        {
            // Each machine gets its own folder under archivos, joined with backslashes.
            string msServerPath = rootCompleted + "\\archivos\\" + maquina + "\\";

            // Three checks must pass: the machine name must not resolve outside archivos, the
            // table name must not resolve outside the machine folder, and the statement must pass
            // EsConsulta. For example, a machine name of ..\x resolves outside archivos and yields
            // null.
            if (!DentroDeCarpeta(rootCompleted + "\\archivos\\", msServerPath) || !DentroDeCarpeta(msServerPath, msServerPath + tabla + ".XML") || !EsConsulta(sql))
                return null;

            // The folder is created only after the path checks have passed.
            if (!Directory.Exists(msServerPath)) Directory.CreateDirectory(msServerPath);

            //Verificar Autorizacion
            var dt = EjecturaSQL("SELECT * FROM dbo.com_autorizacion_maquina WITH(NOLOCK) WHERE nombremaquina='" + TextoSql(maquina) + "' AND autorizado='S'", "com_autorizacion_maquina");
            // A null table from EjecturaSQL is treated as a failed query.
            if (dt == null)
                return null;
            // A machine with no authorized row still gets a reply, but a reduced one.
            if (dt.Rows.Count == 0)
            {
                // Each case-insensitive occurrence of SELECT, in subqueries too, becomes SELECT
                // TOP 1, so an unauthorized machine sees one row per select.
                sql = Regex.Replace(sql, "SELECT", "SELECT TOP 1", RegexOptions.IgnoreCase);
                if (tabla.Equals("com_usuarios"))
                {
                    // For the users table the client's query is replaced entirely by a fixed
                    // query.
                    sql = "SELECT * FROM v_com_bajar_Usuarios where NombreCorto='prueba'";
                }
            }

            dt = EjecturaSQL(sql, tabla);
            if (dt == null)
                return null;

            #region Verificacion STOCK
            if (tabla.Equals("tbl_articulos"))
            {
                // Stock is replaced only when the first row for COMERCIALDESCONECTADO reports the
                // same mode that TipoEjecucionFlag tests for; a null or empty result keeps the
                // database stock.
                var dtEjecucion = TipoEjecucion("COMERCIALDESCONECTADO");
                bool sapFlag = false;
                if (dtEjecucion != null && dtEjecucion.Rows.Count > 0)
                {
                    string tipoe = dtEjecucion.Rows[0]["eje_ejecucion"].ToString();
                    if (tipoe.Equals("SAP"))
                        sapFlag = true;
                }

                if (sapFlag)
                {
                    // Any failure here, whether from the service, a missing column or a valor_POS
                    // of zero, ends the update quietly. Rows already updated keep their new stock
                    // and later rows keep the queried values.
                    try
                    {
                        List<string> codigos = new List<string>();
                        foreach (DataRow data in dt.Rows)
                        {
                            codigos.Add(data["codigo"].ToString());
                        }
                        // One store code is sent with the article codes of every row in the
                        // result.
                        var centro = new ArrayOfString() { "7000" };
                        var productos = new ArrayOfString();
                        productos.AddRange(codigos);
                        var datos = new I42Datos()
                        {
                            Tiendas = centro,
                            Articulos = productos,
                            Almacen = "X"
                        };

                        I42Respuesta resultado = null;
                        using (var sistema = new ServicioConsumoSoapClient())
                        {
                            resultado = sistema.StockInventarioOnLine(datos);
                        }

                        // Only the figures for warehouse 0001 are used.
                        var resultadoAlmacen1 = resultado.InventarioAlmacenResultado.Where(x => x.Almacen.Equals("0001")).ToList();

                        foreach (DataRow fila in dt.Rows)
                        {
                            // Rows are matched on article code, and an article the service does
                            // not return gets stock 0.
                            var StockItem = resultadoAlmacen1.FirstOrDefault(x => x.ItemId.Equals(fila["codigo"].ToString()));

                            if (StockItem != null)
                            {
                                int stockSAP = Convert.ToInt32(StockItem.StockActual);
                                int reservado = Convert.ToInt32(fila["reservados"].ToString());
                                int convertibilidad = Convert.ToInt32(fila["valor_POS"].ToString());
                                int min_existencias = Convert.ToInt32(fila["min_existencias"].ToString());
                                // The service quantity, less reserved units, is divided by the
                                // sale unit with integer division, then the minimum stock is
                                // subtracted. For example, 125 less 10 leaves 115, 115 divided by
                                // 12 gives 9, and 9 less 2 gives 7.
                                int stock = ((stockSAP - reservado) / convertibilidad) - min_existencias;

                                fila["stock"] = stock;
                            }
                            else
                                fila["stock"] = 0;
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
            #endregion

            // Writing the schema lets the reader rebuild the column types along with the data.
            dt.WriteXml(msServerPath + tabla + ".XML", XmlWriteMode.WriteSchema);

            // The XML is deleted only when Compresor.Comprimir reports success.
            if (Compresor.Comprimir(msServerPath, tabla))
                new FileInfo(msServerPath + tabla + ".XML").Delete();

            // The returned bytes come from whatever ZIP of that name is in the folder; without one
            // the result is null.
            if (File.Exists(msServerPath + tabla + ".ZIP"))
            {
                StreamReader loSr = new System.IO.StreamReader(msServerPath + tabla + ".ZIP");
                BinaryReader loBr = new BinaryReader(loSr.BaseStream);
                // A file longer than the Int32 range makes Convert.ToInt32 throw.
                byte[] loFile = loBr.ReadBytes(Convert.ToInt32(loBr.BaseStream.Length));
                loBr.Close();
                loSr.Close();
                return loFile;
            }
            return null;
        }

        /// <summary>
        /// Lazily yields consecutive copies of at most nSize items. For example, 1201 items at 500
        /// give chunks of 500, 500 and 201, and an empty list yields nothing.
        /// </summary>
        public static IEnumerable<List<T>> SplitList<T>(List<T> locations, int nSize = 500)
        {
            for (int i = 0; i < locations.Count; i += nSize)
            {
                yield return locations.GetRange(i, Math.Min(nSize, locations.Count - i));
            }
        }

        /// <summary>
        /// Returns a stored article photo re-encoded as JPEG, or null when the id is not numeric,
        /// no row is found, or decoding fails.
        /// </summary>
        public byte[] foto(string idfoto)
        {
            try
            {
                DataTable dt = null;
                byte[] file = null;
                long id;
                // Parsing to long before the id is put into the query keeps only digits and a sign
                // in the SQL text.
                if (!long.TryParse(idfoto, out id))
                    return null;
                dt = EjecturaSQL("SELECT fot_medio_foto FROM Catalogo.dbo.CAT_FotoArticulo WITH(NOLOCK) where fot_id_foto=" + id, "CAT_FotoArticulo");
                // With no row, or a DBNull value, this line throws and the outer catch returns
                // null.
                file = (byte[])dt.Rows[0]["fot_medio_foto"];
                using (Stream stream = new MemoryStream(file))
                {
                    stream.Write(file, 0, file.Length);

                    // The picture is decoded and saved again as JPEG whatever format it was stored
                    // in.
                    using (Image _image = Image.FromStream(stream))
                    {
                        using (MemoryStream memstream = new MemoryStream())
                        {
                            _image.Save(memstream, System.Drawing.Imaging.ImageFormat.Jpeg);
                            file = memstream.ToArray();
                            memstream.Close();
                        }
                    }
                    stream.Close();
                }
                return file;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the bytes of one file in the system folder, or null when the name resolves
        /// outside that folder or the file does not exist.
        /// </summary>
        public byte[] sistema(string rootCompleted, string nombrearchivo, string extencion)
        {
            string msServerPath = rootCompleted + "\\sistema\\";

            if (!Directory.Exists(msServerPath)) Directory.CreateDirectory(msServerPath);
            // The extension is appended directly, so it must carry its own dot, as in app plus
            // .exe.
            if (!DentroDeCarpeta(msServerPath, msServerPath + nombrearchivo + extencion))
                return null;
            if (File.Exists(msServerPath + nombrearchivo + extencion))
            {
                StreamReader loSr = new System.IO.StreamReader(msServerPath + nombrearchivo + extencion);
                BinaryReader loBr = new BinaryReader(loSr.BaseStream);
                byte[] loFile = loBr.ReadBytes(Convert.ToInt32(loBr.BaseStream.Length));
                loBr.Close();
                loSr.Close();
                return loFile;
            }

            return null;
        }

        /// <summary>
        /// Lists the system folder as name|extension|last write time entries, or returns null when
        /// the folder is empty.
        /// </summary>
        public string[] archivossistemas(string rootCompleted)
        {
            string msServerPath = rootCompleted + "\\sistema\\";

            if (!Directory.Exists(msServerPath)) Directory.CreateDirectory(msServerPath);

            String[] files = Directory.GetFiles(msServerPath);

            if (files.Length == 0)
                return null;

            String[] aux = new String[files.Length];
            for (int i = 0; i < files.Length; i++)
            {

                FileInfo fileInfo = new FileInfo(files[i]);

                // Name already includes the extension, giving entries such as app.exe|.exe|
                // followed by the time in the current culture's format.
                aux[i] = fileInfo.Name + "|" + fileInfo.Extension + "|" + fileInfo.LastWriteTime.ToString();
            }

            return aux;
        }

        #region Verificacion del PEDIDO preventa

        /// <summary>
        /// Returns OK, a limit message, or an error text, so callers must compare the result with
        /// OK.
        /// </summary>
        private string verificarpsicotropico(string codigo, int cantidad, int bonificacion)
        {
            try
            {
                var dt = EjecturaSQL("SELECT es_psicotropico FROM tbl_articulos with(nolock) WHERE codigo='" + TextoSql(codigo) + "'", "tbl_articulos");
                if (dt != null && dt.Rows.Count != 0)
                {
                    try
                    {
                        if (dt.Rows[0]["es_psicotropico"].ToString().Equals("S"))
                        {
                            // A controlled item may total at most 12 units: 10 plus 2 passes,
                            // while 10 plus 3 gives the limit message. An item not marked S always
                            // passes.
                            if ((cantidad + bonificacion) > 12)
                                return "Codigo Articulo: " + codigo + " Es un Psicotrópicos solo se puede facturar máximo 12 entre cantidad y bonificación";
                        }
                        return "OK";
                    }
                    catch (Exception ex)
                    {
                        return "Error1: " + ex.Message;
                    }
                }
                else
                    return "Sin datos de psicotrópicos";
            }
            catch (Exception ex)
            {
                return "Error2: " + ex.Message;
            }
        }

        //codigo -->codigo de articulo
        //cantidad--> cantidad de pedido
        //bonificacion-->cantidad de bonificacion
        //dtpendiente--> tabla de pendientes
        private string verificarstock(string codigo, int cantidad, int bonificacion, ref DataTable dtpendiente, string usuario)
        {
            try
            {
                // Available stock in sale units is computed in SQL as existences less reserved
                // less minimum, divided by valor_pos.
                var dt = EjecturaSQL("select convert(bigint,(b.existencias-b.reservados-b.min_existencias)/a.valor_pos) stock,a.status from tbl_articulos a with(nolock) INNER JOIN dbo.tbl_bodegaproducto b WITH(NOLOCK) ON a.Compania = b.Compania AND a.codigo = b.codigo and b.idbodega='001' where a.codigo='" + TextoSql(codigo) + "'", "tbl_articulos");
                if (dt != null && dt.Rows.Count != 0)
                {
                    try
                    {
                        // A price-change block is checked before stock, so a blocked item never
                        // adds a pending row.
                        if (dt.Rows[0]["status"].ToString().Equals("P"))
                        {
                            return "Codigo Articulo: " + codigo + " Se encuentra bloqueado por Cambio Precio";
                        }

                        if (Convert.ToInt32(dt.Rows[0]["stock"]) < (cantidad + bonificacion))
                        {
                            //No se encuentra el articulo por stock, se guard con pendiente
                            DataRow dr = dtpendiente.NewRow();
                            // The sequence is the row count before the add, so numbering starts at
                            // 0.
                            dr["secuencia"] = dtpendiente.Rows.Count;
                            dr["fecha"] = DateTime.Now;
                            dr["codigo"] = codigo;
                            dr["cantidad"] = cantidad;
                            dr["bonificacion"] = bonificacion;
                            dr["tipo"] = "FS"; //FALTA STOCK
                            dr["usuario"] = usuario;
                            dtpendiente.Rows.Add(dr);

                            // The stock shown goes through Convert.ToInt16, so a value outside
                            // that range throws and ends up in the Error1 text.
                            return "Codigo Articulo: " + codigo + " Pedido Cantidad: " + cantidad + " Bonificacion: " + bonificacion + " Stock Matriz: " + Convert.ToInt16(dt.Rows[0][0]);
                        }
                        else
                        {
                            return "OK";
                        }
                    }
                    catch (Exception ex)
                    {
                        return "Error1: " + ex.Message;
                    }
                }
                else
                    return "Sin datos de stock";
            }
            catch (Exception ex)
            {
                return "Error2: " + ex.Message;
            }
        }

        /// <summary>
        /// Builds a one-row summary from order lines that carry total, pvf, cantidad_pedida, the
        /// two discount percentages and lleva_iva, with IVA given as a percentage.
        /// </summary>
        private DataTable totales(DataTable dtpedido, decimal IVA)
        {
            decimal subtotal = 0;
            decimal descuentos = 0;
            decimal valor_sin_iva = 0;
            decimal valor_con_iva = 0;
            decimal ico = 0;
            decimal total = 0;

            foreach (DataRow dr in dtpedido.Rows)
            {
                subtotal += Convert.ToDecimal(dr["total"]);
                // Line discount is pvf times quantity times the combined discount rate rounded to
                // 4 places, with the product rounded to 2. For example, 2.50 times 10 times (5
                // plus 2.5) percent gives 1.875, which rounds to 1.88.
                descuentos += (decimal.Round(Convert.ToDecimal(dr["pvf"]) * Convert.ToDecimal(dr["cantidad_pedida"]) * decimal.Round(((Convert.ToDecimal(dr["descuento_especial"]) + Convert.ToDecimal(dr["descuento_convertibilidad"])) / 100), 4), 2));
                // A line is taxed when lleva_iva is S or 1; every other value counts toward the
                // zero-rate base.
                if (dr["lleva_iva"].ToString().Equals("S") || dr["lleva_iva"].ToString().Equals("1"))
                    valor_con_iva += Convert.ToDecimal(dr["total"]);
                else
                    valor_sin_iva += Convert.ToDecimal(dr["total"]);
            }

            // Tax is applied only to the taxed base, for example 100 at 12 gives 12.00.
            ico = decimal.Round(valor_con_iva * IVA / 100, 2);

            // Total adds both bases and the tax, so 50 plus 100 plus 12 gives 162. Discounts are
            // reported but not subtracted here.
            total = valor_sin_iva + valor_con_iva + ico;

            DataTable dt = new DataTable("totales");
            dt.Columns.Add("subtotal", typeof(decimal));
            dt.Columns.Add("descuentos", typeof(decimal));
            dt.Columns.Add("base0", typeof(decimal));
            dt.Columns.Add("baseiva", typeof(decimal));
            dt.Columns.Add("ivatotal", typeof(decimal));
            dt.Columns.Add("total", typeof(decimal));



            DataRow r = dt.NewRow();
            r["base0"] = valor_sin_iva.ToString();
            r["baseiva"] = valor_con_iva.ToString();
            r["descuentos"] = descuentos.ToString();            
            r["total"] = total.ToString();
            r["ivatotal"] = ico.ToString();
            r["subtotal"] = subtotal.ToString();
            dt.Rows.Add(r);

            return dt;
        }

        #endregion

        /// <summary>
        /// Returns the mode rows for a system name, or null when the query throws.
        /// </summary>
        public DataTable TipoEjecucion(string sistema)
        {
            try
            {
                string sql = "SELECT *  FROM EasygestionEmpresarial.par.tbl_par_EjecucionEasyGestionEmpresarialSAP where eje_sistema = '" + TextoSql(sistema) + "'";
                DataTable dt = EjecturaSQL(sql, "par.tbl_par_EjecucionEasyGestionEmpresarialSAP");
                return dt;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// True only when the first mode row says the same mode that archivo checks. A null table
        /// throws inside the try and yields false, like an empty one.
        /// </summary>
        public bool TipoEjecucionFlag(string sistema)
        {
            try
            {
                var dtEjecucion = TipoEjecucion(sistema);
                if (dtEjecucion.Rows.Count > 0)
                {
                    string tipoe = dtEjecucion.Rows[0]["eje_ejecucion"].ToString();
                    if (tipoe.Equals("SAP"))
                        return true;
                }

            }
            catch (Exception ex)
            {
            }
            return false;
        }

        /// <summary>
        /// Returns the dispatch location in warehouse 001, or empty text when there is no row or
        /// the query fails.
        /// </summary>
        private string ubicacion(string codigo)
        {
            try
            {
                var dt = EjecturaSQL("select ubicacion_despacho from tbl_bodegaproducto with(nolock) where idbodega='001' and codigo='" + TextoSql(codigo) + "'", "tbl_bodegaproducto");
                return dt.Rows[0][0].ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Sends one message and returns a readable result. The first attempt sends to emailusu and
        /// emailusu1; if that throws, a second sender tries emailusu1 alone.
        /// </summary>
        public string enviaremail(string emailusu, string emailusu1, string cabecera, string contenido)
        {
            try
            {

                GeneraGuiaEasyTini.ADEnvioCorreo envioCorreo = new GeneraGuiaEasyTini.ADEnvioCorreo();

                envioCorreo.UsuarioCorreo = "notificaciones@correo.example";
                envioCorreo.ClaveCorreo = "<smtp-password>";
                envioCorreo.servidorcorreos = "";
                string emailusu2 = "notificaciones@correo.example";



                try
                {
                    string respuesta = envioCorreo.EnviarCorreo(emailusu2, emailusu, emailusu1, cabecera, contenido, "");
                    if (respuesta.Equals("OK"))
                        return "Se envio Correctamente el Correo a los siguientes emails:\n" + emailusu1.Replace(";", "\n");
                    else
                        return "Error al enviar el correo\n" + respuesta;
                }
                catch
                {
                    try
                    {
                        string respuesta = envioCorreo.EnviarCorreo("sistema@correo.example", emailusu1, "", cabecera, contenido, "");
                        if (respuesta.Equals("OK"))
                            return "Se envio Correctamente el Correo a los siguientes emails:\n" + emailusu1.Replace(";", "\n");
                        else
                            return "Error al enviar el correo\n" + respuesta;
                    }
                    catch (System.Net.Mail.SmtpFailedRecipientsException ex)
                    {
                        return "Error al enviar el correo\n" + ex.Message;
                    }
                }




            }
            catch (Exception ex)
            {
                return "Error: " + ex.Message;
            }
        }

        /// <summary>
        /// True when at least one payment record matches both invoice and tax. A failed query, no
        /// rows, or an exception gives false.
        /// </summary>
        public bool VerificarRetencionImpuesto(string factura, string impuesto)
        {
            try
            {
                string sql = @"SELECT [rrp_serie_factura], rrp_impuesto
                                                      FROM [EasygestionEmpresarial].[dbo].[com_tbl_RegistroReciboPago]
                                                      where [rrp_serie_factura] = '" + TextoSql(factura) + "' and rrp_impuesto = '" + TextoSql(impuesto) + @"'
                                                      order by [rrp_fecha_registro] desc
                                                    ";
                DataTable dt = EjecturaSQL(sql, "tbl_bodegaproducto");

                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                        return true;
                    else
                        return false;
                }
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Like verificarstock, but the caller supplies the available stock. The three ass_ values
        /// are only stored on the pending row. For example, stockSap 8 against 6 plus 3 records a
        /// shortage.
        /// </summary>
        private string verificarstockSAP(string codigo, int cantidad, int bonificacion, ref DataTable dtpendiente, string usuario, int stockSap, int ass_min_existencias, int ass_stock_sap, int ass_reservados)
        {
            try
            {
                if (stockSap < (cantidad + bonificacion))
                {
                    DataRow dr = dtpendiente.NewRow();
                    dr["secuencia"] = dtpendiente.Rows.Count;
                    dr["fecha"] = DateTime.Now;
                    dr["codigo"] = codigo;
                    dr["cantidad"] = cantidad;
                    dr["bonificacion"] = bonificacion;
                    dr["tipo"] = "FS"; //FALTA STOCK
                    dr["usuario"] = usuario;
                    dr["ass_min_existencias"] = ass_min_existencias;
                    dr["ass_stock_sap"] = ass_stock_sap;
                    dr["ass_reservados"] = ass_reservados;
                    dtpendiente.Rows.Add(dr);
                    return "Codigo Articulo: " + codigo + " Pedido Cantidad: " + cantidad + " Bonificacion: " + bonificacion + " Stock Matriz: " + stockSap;
                }
                else
                {
                    return "OK";
                }
            }
            catch (Exception ex)
            {
                return "Error2: " + ex.Message;
            }
        }
        
        /// <summary>
        /// Asks the SOAP service for a customer's remaining credit with today's date, USD and an
        /// amount of 0. Any failure, including a missing response, returns No disponible instead of
        /// a number.
        /// </summary>
        public string cupoSAP(string clienteSAP)
        {
            try
            {
                var datos = new I21Datos()
                {
                    Fecha = DateTime.Now.ToString("yyyy.MM.dd"),
                    Moneda = "USD",
                    Monto = 0,
                    MostrarDialogo = "X",
                    Segmento = "Z003",
                    InterlocutorComercial = clienteSAP
                };
                using (var sistema = new ServicioConsumoSoapClient())
                {
                    I21Respuesta resultado = sistema.CupoCliente(datos);                    
                    decimal cupo = resultado.Datos.SaldoCupo;
                    // The balance is formatted with the current culture, so the decimal separator
                    // can vary.
                    return cupo.ToString();
                }
            }
            catch (Exception ex)
            {
                return "No disponible";
            }
        }
    }
}
