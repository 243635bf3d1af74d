/*
 * Integration tests for client returns in ws_comercial2.Service1: catalogues, the search for
 * invoice lines that can still be returned, saving and annulling returns, reading them back, and
 * the PDF receipt. Base() deletes every row marked DVT and seeds one client, two articles, one
 * unit, one user and three return causes. Cab, Lin and Devuelto add invoices and earlier returns
 * on top of that, and Guardar builds the detail table GuardarDevolucion reads by column name.
 * Guardar itself calls Base, so the save-based tests start clean. Catalogue tests that need no
 * seed data skip it.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace LogicaDatos2.Tests
{
    // Returns and the return receipt PDF (ws_comercial2.Service1). Own rows: codes DVT*, company DVT.
    public class DevolucionesTests
    {
        /// <summary>
        /// The single service instance shared by every test in this class.
        /// </summary>
        static readonly ws_comercial2.Service1 S = new ws_comercial2.Service1();

        static void E(string sql, params object[] v) { Entorno.Ejecutar(sql, v); }

        /// <summary>
        /// Parses with the invariant culture so the seeded dates do not depend on the machine's
        /// settings.
        /// </summary>
        static DateTime F(string s) { return DateTime.Parse(s, CultureInfo.InvariantCulture); }

        static void Base()
        {
            // Detail rows are deleted before headers, and both current and history tables are
            // cleared by the DVT company or prefix. Without this, counts and Single() calls would
            // see earlier runs.
            E("DELETE FROM com.tbl_DevolucionesComercial_det WHERE ded_codigo_producto LIKE 'DVT%'");
            E("DELETE FROM com.tbl_DevolucionesComercial_cab WHERE dev_numero_idcliente LIKE 'DVT%'");
            foreach (string t in new[] { "dbo.tbl_maestrofact", "EasyGestionHistorico.dbo.tbl_maestrofact_1", "dbo.tbl_detallefact", "EasyGestionHistorico.dbo.tbl_detallefact_1" })
                E("DELETE FROM " + t + " WHERE Compania = 'DVT'");
            E("DELETE FROM dbo.tbl_clientes WHERE numero_idcliente LIKE 'DVT%'");
            E("DELETE FROM dbo.tbl_direcciones WHERE numero_idcliente LIKE 'DVT%'");
            E("DELETE FROM dbo.tbl_articulos WHERE codigo LIKE 'DVT%'");
            E("DELETE FROM dbo.tbl_unidadmedida WHERE idunidadmedida LIKE 'DVT%'");
            E("DELETE FROM EasySeguridad.dbo.usuarios WHERE NombreCorto LIKE 'DVT%'");
            E("DELETE FROM ITE_IntegradorSap.conta.tbl_DeudoresPartidas WHERE dep_cliente LIKE 'DVT%'");
            // The cause and type catalogues are reset and then reseeded below. Each of the three
            // causes points to a return type through its abbreviation.
            Entorno.Vaciar("dbo.tbl_tipodevclientes", "dbo.tbl_tipocausa");
            E("INSERT INTO dbo.tbl_clientes (numero_idcliente, nombre_razon, nombre_comercial) VALUES ('DVT01', 'Farmacia Dvt', 'Dvt Comercial')");
            E("INSERT INTO dbo.tbl_direcciones (id_direccion, numero_idcliente, direccion) VALUES (1, 'DVT01', 'Av. Dvt 1')");
            E("INSERT INTO dbo.tbl_articulos (codigo, descripcion, valor_POS, iva, unidad_distribucion) VALUES ('DVTA1', 'Dvt Jarabe', 10, 1, 'DVTU'), ('DVTA2', 'Dvt Gasa', 1, 0, 'DVTU')");
            E("INSERT INTO dbo.tbl_unidadmedida (idunidadmedida, abreviatura) VALUES ('DVTU', 'CJ')");
            E("INSERT INTO EasySeguridad.dbo.usuarios (NombreCorto, Nombre, Apellido) VALUES ('DVTusr', 'Dora', 'Vega')");
            E("INSERT INTO dbo.tbl_tipodevclientes (tipo, descripcion, tipo_mov, estado, porcentaje) VALUES ('DCLIEXP', 'Expirados', 'E', 'A', 0), ('DCLIPN', 'Precio', 'E', 'A', 0), ('DVTOT', 'Otro', 'E', 'A', 0)");
            E("INSERT INTO dbo.tbl_tipocausa (tipo_causa, descripcion, abreviatura, estado) VALUES ('DVTC', 'Producto expirado', 'DCLIEXP', 'A'), ('DVTP', 'Precio', 'DCLIPN', 'A'), ('DVTO', 'Otro', 'DVTOT', 'A')");
        }

        // An invoice header (numDev > 0: a credit note for invoice numDev) in the current or history tables.
        static void Cab(int num, string serie, string fecha, string oficina = "001", bool hist = false, int numDev = 0)
        {
            // Headers always belong to company DVT, branch 001 and client DVT01 with address 1,
            // and are active. The office and the current or history table are chosen per call.
            E("INSERT INTO " + (hist ? "EasyGestionHistorico.dbo.tbl_maestrofact_1" : "dbo.tbl_maestrofact") +
              " (Compania, Sucursal, Oficina, numero_factura, serie_factura, fecha_factura, numero_idcliente, direccion, numero_devolucion, estatus) VALUES ('DVT', '001', @p0, @p1, @p2, @p3, 'DVT01', 1, @p4, 'A')",
              oficina, num, serie, F(fecha), numDev);
        }

        // An invoice line of 3 packs plus 1 bonus pack.
        static void Lin(int num, string serie, string art, int devuelta = 0, string oficina = "001", bool hist = false)
        {
            // Each line is 3 packs at 10 (total 30), with a 3+1 note for one bonus pack. So a line
            // with nothing returned yet offers 4 whole packs.
            E("INSERT INTO " + (hist ? "EasyGestionHistorico.dbo.tbl_detallefact_1" : "dbo.tbl_detallefact") +
              " (Compania, Sucursal, Oficina, numero_factura, codigo_producto, cantidad, precio, descuento, precio_total, cantidad_devuelta, serie_factura, observacion_det) VALUES ('DVT', '001', @p0, @p1, @p2, 3, 10, 0, 30, @p3, @p4, '3+1')",
              oficina, num, art, devuelta, serie);
        }

        static void Devuelto(string estado, string serie, string art, int entero, int unidad)
        {
            // Adds a header, then reads the highest return number for DVT01 to attach the detail
            // row. This only works because each test's rows are created one after another.
            E("INSERT INTO com.tbl_DevolucionesComercial_cab (dev_numero_idcliente, dev_usuario, dev_estado) VALUES ('DVT01', 'DVTusr', @p0)", estado);
            object id = Entorno.Consultar("SELECT MAX(dev_numero_devolucion) FROM com.tbl_DevolucionesComercial_cab WHERE dev_numero_idcliente = 'DVT01'").Rows[0][0];
            E("INSERT INTO com.tbl_DevolucionesComercial_det (dev_numero_devolucion, ded_codigo_producto, ded_serie_factura, ded_entero, ded_unidad) VALUES (@p0, @p1, @p2, @p3, @p4)", id, art, serie, entero, unidad);
        }

        /// <summary>
        /// Builds the detail table from 13 positional values per row, taking each column's type
        /// from the first row. The extra columns get defaults of 0, OK and S. It returns the
        /// service's text reply, which on success is the new return ids joined by '-'.
        /// </summary>
        static string Guardar(string usuario = "DVTusr", object[][] filas = null)
        {
            Base();
            string[] n = { "codigo_producto", "serie_factura", "fecha_factura", "cant", "bon", "precio_total", "descuento", "valor_pos", "iva", "entero_dev", "unidad_dev", "lote", "fecha_expiracion" };
            filas = filas ?? new[]
            {
                new object[] { "DVTA1", "DVT-F-101", F("2024-04-01 10:00"), 3, 1, 40m, 4m, 10, 1, 1, 5, "L-DVT1", "2026-12-31" },
                new object[] { "DVTA1", "DVT-F-102", F("2024-03-31 23:00"), 2, 0, 20m, 0m, 10, 1, 1, 0, "L-DVT2", "" },
                new object[] { "DVTA2", "DVT-F-102", F("2024-03-31 23:00"), 5, 0, 5m, 0m, 1, 0, 2, 0, "L-DVT3", "" },
            };
            DataTable det = new DataTable();
            for (int i = 0; i < n.Length; i++) det.Columns.Add(n[i], filas[0][i].GetType());
            foreach (string c in new[] { "ded_descuento", "ded_precio_venta", "ded_total" }) det.Columns.Add(c, typeof(decimal)).DefaultValue = 0m;
            det.Columns.Add("verificacion").DefaultValue = "OK";
            det.Columns.Add("valido").DefaultValue = "S";
            foreach (object[] f in filas)
            {
                DataRow r = det.NewRow();
                for (int i = 0; i < n.Length; i++) r[i] = f[i];
                det.Rows.Add(r);
            }
            // The first row comes from invoice DVT-F-101 and the other two from DVT-F-102. One
            // return is created per invoice, so the default data gives two ids.
            return S.GuardarDevolucion(det, usuario, "DVT01", 0, 0, 0, 0, 0, 0, "DCLIEXP", "DVTC", "Pendiente", "G-DVT");
        }

        /// <summary>
        /// Fails with a parse error if the save reply is not a list of ids.
        /// </summary>
        static int[] Ids() { return Guardar().Split('-').Select(int.Parse).ToArray(); }

        static DataRow[] R(DataTable t) { return t.Rows.Cast<DataRow>().ToArray(); }

        static DataRow[] De(DataTable t, string columna, string valor) { return R(t).Where(r => r[columna].ToString() == valor).ToArray(); }

        // Catalogues
        [Fact]
        public void TipoDevolucionesSoloCausasDCLIEXPyDCLIPN()
        {
            Base();
            DataTable t = S.TipoDevoluciones();
            // All three causes are active, but only those linked to DCLIEXP and DCLIPN are
            // returned. Each carries the cause description from tbl_tipocausa.
            Assert.Equal(new[] { "DCLIEXP", "DCLIPN" }, R(t).Select(r => r["causa_abreviatura"].ToString()).OrderBy(x => x));
            Assert.Equal("Producto expirado", De(t, "tipo", "DCLIEXP")[0]["tipo_causa_descripcion"]);
        }

        [Fact]
        public void BodegaDevolucionesPorNombre()
        {
            // Only a warehouse whose name marks it as the returns warehouse should be listed.
            E("DELETE FROM dbo.tbl_bodegas WHERE idbodega IN ('DV1', 'DV2')");
            E("INSERT INTO dbo.tbl_bodegas (idbodega, nombre) VALUES ('DV1', 'BODEGA DEVOLUCIONES DVT'), ('DV2', 'BODEGA PRINCIPAL DVT')");
            DataTable t = S.BodegaDevoluciones();
            Assert.Single(De(t, "idbodega", "DV1"));
            Assert.Empty(De(t, "idbodega", "DV2"));
        }

        [Fact]
        public void CargarLotesArticulosUneActualEHistorico()
        {
            Base();
            E("DELETE FROM dbo.RM_RecibirDetalleFacturaLote WHERE rfl_codigo LIKE 'DVT%'");
            E("DELETE FROM EasyGestionHistorico.dbo.RM_RecibirDetalleFacturaLote_1 WHERE rfl_codigo LIKE 'DVT%'");
            E("INSERT INTO dbo.RM_RecibirDetalleFacturaLote VALUES ('DVTA1', 'L1', '2026-01-31'), ('DVTA2', 'L2', '2026-02-28'), ('DVTA3', 'L3', '2026-03-31')");
            E("INSERT INTO dbo.tbl_articulos (codigo, descripcion) VALUES ('DVTA3', 'Dvt Otro')");
            // DVTA1/L1 exists in both the current and the history table but must come back once.
            // DVTA3 has lots but is not requested, so it is left out.
            E("INSERT INTO EasyGestionHistorico.dbo.RM_RecibirDetalleFacturaLote_1 VALUES ('DVTA1', 'L1', '2026-01-31'), ('DVTA1', 'L0', '2025-01-31')");
            DataTable t = S.CargarLotesArticulos("DVTA1, 'DVTA2'");
            Assert.Equal(new[] { "DVTA1/L0", "DVTA1/L1", "DVTA2/L2" }, R(t).Select(r => r["codigo"] + "/" + r["rfl_lote"]).OrderBy(x => x));
        }

        [Fact]
        public void IvaDelCodigo2OCero()
        {
            // With no rows the rate is 0. Otherwise it is the porcentaje of code 2, so 15 rather
            // than 12.
            Entorno.Vaciar("dbo.tbl_IVA");
            Assert.Equal(0m, S.Iva());
            E("INSERT INTO dbo.tbl_IVA (codigo, porcentaje) VALUES (1, 12), (2, 15)");
            Assert.Equal(15m, S.Iva());
        }

        // Invoices that can be returned
        [Fact]
        public void FacturasDevolucionUnidadesDevolvibles()
        {
            Base();
            Cab(97110001, "DVT-F-101", "2024-05-31 23:00"); Lin(97110001, "DVT-F-101", "DVTA1");
            // Of the two earlier returns, only the pending one counts against the invoice. The
            // annulled one is ignored.
            Devuelto("Pendiente", "DVT-F-101", "DVTA1", 1, 5);
            Devuelto("Anulado", "DVT-F-101", "DVTA1", 2, 0);
            Cab(97110002, "DVT-F-102", "2024-05-01 00:00"); Lin(97110002, "DVT-F-102", "DVTA1", 1);
            Cab(97110003, "DVT-N-103", "2024-05-15 09:00", numDev: 97110002);
            Cab(97110004, "DVT-N-104", "2024-05-10 09:00"); Lin(97110004, "DVT-N-104", "DVTA1");
            // DVT-N-103 is a credit note pointing at invoice 97110002 and has no lines. DVT-F-105
            // lies after the end of the range. Only 101 and 102 are listed.
            Cab(97110005, "DVT-F-105", "2024-06-01 00:00"); Lin(97110005, "DVT-F-105", "DVTA1");

            DataTable t = S.FacturasDevolucion("", "2024-05-01", "2024-05-31", "DVT01");

            Assert.Equal(new[] { "DVT-F-101", "DVT-F-102" }, R(t).Select(r => r["serie_factura"].ToString()).OrderBy(x => x));
            DataRow a = De(t, "serie_factura", "DVT-F-101")[0], b = De(t, "serie_factura", "DVT-F-102")[0];
            // DVT-F-101 offers 4 packs (3 plus 1 bonus). Subtracting the pending 1 pack and 5
            // units leaves 2/5. DVT-F-102 already has 1 pack returned on its line, which leaves
            // 3/0.
            Assert.Equal("2/5", a["disponible_entero"] + "/" + a["disponible_fraccion"]);
            Assert.Equal("3/0", b["disponible_entero"] + "/" + b["disponible_fraccion"]);
        }

        [Fact]
        public void FacturasDevolucionPorArticuloDesde2021()
        {
            Base();
            Cab(97110201, "DVT-F-201", "2020-12-31 10:00"); Lin(97110201, "DVT-F-201", "DVTA2");
            Cab(97110202, "DVT-F-202", "2021-01-02 10:00"); Lin(97110202, "DVT-F-202", "DVTA2"); Lin(97110202, "DVT-F-202", "DVTA1");
            Cab(97110203, "DVT-F-203", "2021-01-02 15:00"); Lin(97110203, "DVT-F-203", "DVTA2");

            // The start date lies before the service's floor, yet DVT-F-201 is still excluded.
            // DVT-F-203 falls after the end time, so only the DVTA2 line of DVT-F-202 qualifies,
            // with 4 whole packs.
            DataTable t = S.FacturasDevolucion("DVTA2", "2019-06-01", "2021-01-02 12:00", "DVT01");

            DataRow r = Assert.Single(R(t));
            Assert.Equal("DVT-F-202/DVTA2", r["serie_factura"] + "/" + r["codigo_producto"]);
            Assert.Equal("4/0", r["disponible_entero"] + "/" + r["disponible_fraccion"]);
        }

        [Fact]
        public void FacturaDevolucionPorSerieEnOficina001Desde2021()
        {
            Base();
            Cab(97110301, "DVT-F-301", "2022-03-01 10:00"); Lin(97110301, "DVT-F-301", "DVTA1");
            Cab(97110302, "DVT-F-302", "2020-03-01 10:00"); Lin(97110302, "DVT-F-302", "DVTA1");
            Cab(97110303, "DVT-F-303", "2022-03-01 10:00", "002"); Lin(97110303, "DVT-F-303", "DVTA1", oficina: "002");

            // When searching by part of the series, the date arguments do not restrict the result.
            // DVT-F-302 is older than the floor and DVT-F-303 is in office 002, so only DVT-F-301
            // is found.
            DataTable t = S.FacturaDevolucion("F-3", "DVT01", "2030-01-01", "2030-01-02");

            Assert.Equal("DVT-F-301", Assert.Single(R(t))["serie_factura"]);
            Assert.Equal("tbl_tipodevclientes", t.TableName);
        }

        [Fact]
        public void FacturaDevolucionPorFechasSinInicioDesde2021()
        {
            Base();
            Cab(97110401, "DVT-F-401", "2021-02-01 10:00"); Lin(97110401, "DVT-F-401", "DVTA1");
            Cab(97110402, "DVT-F-402", "2020-12-31 10:00"); Lin(97110402, "DVT-F-402", "DVTA1");
            Cab(97110403, "DVT-F-403", "2022-01-05 10:00"); Lin(97110403, "DVT-F-403", "DVTA1");

            // With an empty start date only the end date bounds the search, on top of the floor,
            // so the older and the later invoices are both excluded.
            DataTable t = S.FacturaDevolucion("", "DVT01", "", "2021-12-31");

            Assert.Equal("DVT-F-401", Assert.Single(R(t))["serie_factura"]);
        }

        [Fact]
        public void FacturaDevolucionBuscaEnHistorico()
        {
            Base();
            Cab(97110501, "DVT-F-501", "2022-06-01 10:00", hist: true); Lin(97110501, "DVT-F-501", "DVTA1", hist: true);

            // The invoice exists only in the history tables and is still found.
            DataTable t = S.FacturaDevolucion("DVT-F-501", "DVT01", "", "2030-01-01");

            DataRow r = Assert.Single(R(t));
            Assert.Equal("DVT-F-501/DVTA1", r["serie_factura"] + "/" + r["codigo_producto"]);
        }

        // Saving and annulling
        static decimal[] Montos(DataRow r) { return new[] { "dev_subtotal", "dev_descuento", "dev_tarifa_12", "dev_tarifa_0", "dev_iva", "dev_total" }.Select(k => (decimal)r[k]).ToArray(); }

        [Fact]
        public void GuardarDevolucionUnaPorFacturaConIvaPorFecha()
        {
            // The default rows give two returns: ids[0] for DVT-F-101 and ids[1] for DVT-F-102.
            // Both record ids[0] as their dev_padre.
            int[] ids = Ids();

            DataRow[] c = R(Entorno.Consultar("SELECT * FROM com.tbl_DevolucionesComercial_cab WHERE dev_numero_idcliente = 'DVT01' ORDER BY dev_numero_devolucion"));
            Assert.Equal(ids, c.Select(r => Convert.ToInt32(r["dev_numero_devolucion"])));
            // The return series is the lowercase user, office 001 and the id padded to nine
            // digits.
            Assert.Equal(ids.Select(i => "dvtusr-001-" + i.ToString("D9")), c.Select(r => r["dev_serie_devolucion"].ToString()));
            Assert.All(c, r => Assert.Equal(ids[0] + "|Pendiente|G-DVT|DCLIEXP|DVTC", string.Join("|", r["dev_padre"], r["dev_estado"], r["dev_guia"], r["dev_tipo"], r["dev_causa"])));
            // The second return has taxed DVTA1 at 10 and untaxed DVTA2 at 2. VAT at 12% of 10 is
            // 1.2, giving a total of 13.2.
            Assert.Equal(new[] { 12m, 0m, 10m, 2m, 1.2m, 13.2m }, Montos(c[1]));
            DataRow[] d = R(Entorno.Consultar("SELECT * FROM com.tbl_DevolucionesComercial_det WHERE ded_codigo_producto LIKE 'DVT%' ORDER BY ded_id"));
            Assert.Equal(new[] { ids[0] + "/DVTA1", ids[1] + "/DVTA1", ids[1] + "/DVTA2" }, d.Select(r => r["dev_numero_devolucion"] + "/" + r["ded_codigo_producto"]));
            Assert.Equal(new[] { 11.2m, 2m }, d.Skip(1).Select(r => (decimal)r["ded_total"]));
            // The first line is recorded with a price of 10, a discount of 1.5 and its lot.
            Assert.Equal("10|1.5|L-DVT1", string.Join("|", ((decimal)d[0]["ded_precio_venta"]).ToString("0.##", CultureInfo.InvariantCulture), ((decimal)d[0]["ded_descuento"]).ToString("0.##", CultureInfo.InvariantCulture), d[0]["ded_lote"]));
            // An empty expiry date is stored as the fixed default asserted here.
            Assert.Equal(new[] { F("2026-12-31"), F("1990-01-01") }, d.Take(2).Select(r => (DateTime)r["ded_fecha_expiracion"]));
            // On DVT-F-101, the 4-in-40 discount (10%) of a 15 subtotal is 1.5, which leaves a
            // taxed base of 13.5. At 15%, VAT is 2.025, so the total is 15.525. The two invoices
            // thus get different VAT rates.
            Assert.Equal(new[] { 15m, 1.5m, 13.5m, 0m, 2.025m, 15.525m }, Montos(c[0]));
            Assert.Equal(15.525m, (decimal)d[0]["ded_total"]);
        }

        [Fact]
        public void GuardarDevolucionMismoArticuloEnDosLotes()
        {
            object[][] filas =
            {
                new object[] { "DVTA2", "DVT-F-106", F("2024-04-01 10:00"), 3, 1, 40m, 0m, 10, 0, 1, 0, "L-DVT6", "" },
                new object[] { "DVTA2", "DVT-F-106", F("2024-04-01 10:00"), 3, 1, 40m, 0m, 10, 0, 2, 0, "L-DVT7", "" },
            };
            // Both rows are the same article and invoice, so a single id comes back. The two lots
            // stay separate lines: 1 pack and 2 packs at 10 give 10 and 20, and a subtotal of 30.
            int id = int.Parse(Guardar(filas: filas));

            Assert.Equal(30m, (decimal)Entorno.Consultar("SELECT dev_subtotal FROM com.tbl_DevolucionesComercial_cab WHERE dev_numero_devolucion = @p0", id).Rows[0][0]);
            DataRow[] d = R(Entorno.Consultar("SELECT * FROM com.tbl_DevolucionesComercial_det WHERE dev_numero_devolucion = @p0 ORDER BY ded_id", id));
            Assert.Equal(new[] { "L-DVT6/10", "L-DVT7/20" }, d.Select(r => r["ded_lote"] + "/" + ((decimal)r["ded_total"]).ToString("0.##", CultureInfo.InvariantCulture)));
        }

        [Fact]
        public void GuardarDevolucionFallidaNoDejaNada()
        {
            // A 40-character user makes the save fail. The reply is then not an id list, and no
            // header is left behind for DVT01.
            Assert.DoesNotMatch("^[0-9-]*$", Guardar("DVT" + new string('x', 37)));
            Assert.Empty(R(Entorno.Consultar("SELECT * FROM com.tbl_DevolucionesComercial_cab WHERE dev_numero_idcliente = 'DVT01'")));
        }

        [Fact]
        public void AnularDevolucionMarcaSoloEsa()
        {
            int[] ids = Ids();
            // Annulling ids[1] changes only that header. The return for the other invoice stays
            // Pendiente.
            Assert.Equal("OK", S.AnularDevolucion(ids[1]));
            DataTable c = Entorno.Consultar("SELECT dev_estado FROM com.tbl_DevolucionesComercial_cab WHERE dev_numero_idcliente = 'DVT01' ORDER BY dev_numero_devolucion");
            Assert.Equal(new[] { "Pendiente", "Anulado" }, R(c).Select(r => r[0].ToString()));
        }

        [Fact]
        public void AnularDevolucionInexistenteNoDaOK()
        {
            // A negative id matches no return, and the reply must be a non-empty text other than
            // OK.
            string r = S.AnularDevolucion(-97110);
            Assert.False(string.IsNullOrEmpty(r));
            Assert.NotEqual("OK", r);
        }

        // Reading returns back
        [Fact]
        public void CabeceraYDetallesDeLaDevolucion()
        {
            int[] ids = Ids();
            DataRow c = Assert.Single(R(S.obtenerDevolucionCabecera(ids[1].ToString())));
            // The header joins the client and the user to show the series, the business name and
            // the seller's full name.
            Assert.Equal("dvtusr-001-" + ids[1].ToString("D9") + "|DVT01|Farmacia Dvt|Dora Vega|DVTusr",
                string.Join("|", c["NUMERO_DEVOLUCION"], c["IDCLIENTE"], c["RAZON_SOCIAL"], c["VENDEDOR_NOMBRE"], c["dev_usuario"]));
            Assert.Equal(new[] { 13.2m, 1.2m, 2m }, new[] { "TOTAL", "dev_iva", "dev_tarifa_0" }.Select(k => (decimal)c[k]));

            DataTable d = S.obtenerDevolucionesDetalles(ids[1].ToString());
            Assert.Equal(2, d.Rows.Count);
            DataRow g = De(d, "CODIGO", "DVTA2")[0];
            // The line view adds the client, the cause description, the uppercase user, the unit
            // abbreviation, the lot, and both the expiry and today's date in yyyy/MM/dd format.
            Assert.Equal("Farmacia Dvt|DVT01|Producto expirado|DVTUSR|CJ|DVT-F-102|L-DVT3|1990/01/01|" + DateTime.Today.ToString("yyyy/MM/dd"),
                string.Join("|", g["NOMBRE"], g["RUC"], g["MOTIVO"], g["DEV_USUARIO"], g["UME"], g["SERIE_FACTURA"], g["LOTE"], g["ded_fecha_expiracion"], g["FECHA_DEV"]));
            Assert.Equal(new[] { 2m, 13.2m, 1.2m }, new[] { "PRECIO_TOTAL", "TOTAL", "IVA" }.Select(k => (decimal)g[k]));
        }

        [Fact]
        public void ConsultaImpresionYImpresiones()
        {
            int[] ids = Ids();
            DataTable t = S.ConsultaImpresion(ids[1]);
            Assert.Equal(2, t.Rows.Count);
            DataRow r = De(t, "ded_codigo_producto", "DVTA2")[0];
            // The print view shows client names and the return type in uppercase, and splits the
            // returned quantity into whole packs and fractions.
            Assert.Equal("FARMACIA DVT|DVT COMERCIAL|EXPIRADOS|Dora Vega|Dvt Gasa|2|0|Pendiente",
                string.Join("|", r["nombre_razon"], r["nombre_comercial"], r["tipo"], r["vendedor"], r["descripcion"], r["caja"], r["fraccion"], r["dev_estado"]));

            // Passing both ids separated by a comma returns all three lines. Each line keeps
            // ids[0] as dev_padre.
            DataTable v = S.ConsultaImpresiones(ids[0] + "," + ids[1]);
            Assert.Equal(3, v.Rows.Count);
            Assert.All(R(v), x => Assert.Equal(ids[0], Convert.ToInt32(x["dev_padre"])));
        }

        [Fact]
        public void DevolucionesCabeceraConNotaCreditoEstadoYGuia()
        {
            int[] ids = Ids();
            S.AnularDevolucion(ids[1]);
            // Links ids[0] to a credit note through dep_nc_devolucion.
            E("INSERT INTO ITE_IntegradorSap.conta.tbl_DeudoresPartidas (dep_nc_devolucion, dep_nro_documento, dep_anio, dep_cliente) VALUES (@p0, 'DVT-NC-1', '2024', 'DVT01')", ids[0]);
            string hoy = DateTime.Today.ToString("yyyy-MM-dd");

            DataRow[] t = De(S.obtenerDevolucionesCabecera(hoy, hoy, ""), "IDCLIENTE", "DVT01").OrderBy(r => r["NUMERO_DEVOLUCION"].ToString()).ToArray();
            Assert.Equal(2, t.Length);
            // A return with a credit note shows its number. One without shows NA. The state is
            // shown in uppercase.
            Assert.Equal(ids[0] + "|DVT-NC-1|G-DVT|PENDIENTE|Dora Vega", string.Join("|", t[0]["dev_padre"], t[0]["NOTA CREDITO"], t[0]["GUIA"], t[0]["ESTADO"], t[0]["VENDEDOR"]));
            Assert.Equal("NA|ANULADO|13.2", t[1]["NOTA CREDITO"] + "|" + t[1]["ESTADO"] + "|" + ((decimal)t[1]["TOTAL"]).ToString("0.##", CultureInfo.InvariantCulture));

            // The third argument adds a condition to the query, here excluding annulled returns,
            // so only the return with the credit note remains.
            DataRow[] p = De(S.obtenerDevolucionesCabecera(hoy, hoy, "and cab.dev_estado <> 'Anulado'"), "IDCLIENTE", "DVT01");
            Assert.Equal("DVT-NC-1", Assert.Single(p)["NOTA CREDITO"]);
        }

        [Fact]
        public void ObtenerDevolucionNotaCreditoPorDocumentoAnioYCliente()
        {
            int[] ids = Ids();
            E("INSERT INTO ITE_IntegradorSap.conta.tbl_DeudoresPartidas (dep_nc_devolucion, dep_nro_documento, dep_anio, dep_cliente) VALUES (@p0, 'DVT-NC-9', '2024', 'DVT01')", ids[1]);
            // Finds the return through the credit-note document, year and client recorded for
            // ids[1].
            DataRow r = Assert.Single(R(S.ObtenerDevolucionNotaCredito("DVT-NC-9", "2024", "DVT01")));
            Assert.Equal(ids[1], Convert.ToInt32(r["dev_numero_devolucion"]));
            Assert.Equal(13.2m, (decimal)r["dev_total"]);
        }

        // Return receipt as PDF
        [Fact]
        public void ReportePDFConLosDatosDeLaDevolucion()
        {
            int[] ids = Ids();
            string serie = "dvtusr-001-" + ids[0].ToString("D9");

            // Calls the web method over SOAP. The reply is the PDF encoded in Base64.
            byte[] pdf = Convert.FromBase64String(Entorno.Soap("ws_comercial2/Service1.svc", "ReportePDF", "<idDevolucion>" + ids[0] + "</idDevolucion>"));

            string texto = Encoding.ASCII.GetString(pdf);
            Assert.StartsWith("%PDF", texto);
            // The PDF text must carry the header fields and the DVTA1 line of ids[0]. Dvt Gasa
            // belongs to the other return and must be absent.
            foreach (string v in new[] { "serie_devolucion: " + serie, "razon_social: Farmacia Dvt", "RUC: DVT01", "VENDEDOR_NOMBRE: Dora Vega", "VENDEDOR: DVTusr", "DVTA1 | Dvt Jarabe | 1 | 5 | L-DVT1 | DVT-F-101 | 2026/12/31" })
                Assert.Contains(v, texto);
            Assert.DoesNotContain("Dvt Gasa", texto);
        }
    }
}
