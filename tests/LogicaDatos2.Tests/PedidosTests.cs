/*
 * Tests for saving orders and simulating their partition through the ws_comercial2 service,
 * checked against the rows the save leaves in the database. The constructor rebuilds a fixture
 * before every test: unit PDXU, client PDXC1 with SAP code PDXSAP1, and articles PDX1, PDX2 and
 * PDX3 with local and SAP stock. It also switches off SAP mode. Helpers build the DataSet the
 * service expects, with a header table, a client table and a detail table. Each test calls Grabar
 * or SimularParticionPedidos, then reads back com_orden_pedidos, com_detalle_ordenpedido or
 * com_articulos_sin_stock. SAP-mode tests feed Entorno.Sap an XML reply holding Stock, Cupo or
 * Partidas elements.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace LogicaDatos2.Tests
{
    // Saving an order and simulating its partition. Own rows: articles/clients/orders PDX*.
    public class PedidosTests
    {
        /// <summary>
        /// One shared service instance is called directly as a class, not over SOAP, so every test
        /// runs in-process against the same database.
        /// </summary>
        static readonly ws_comercial2.Service1 S = new ws_comercial2.Service1();

        static void E(string sql, params object[] v) { Entorno.Ejecutar(sql, v); }
        static DataTable Q(string sql, params object[] v) { return Entorno.Consultar(sql, v); }

        /// <summary>
        /// xUnit builds a new instance for each test, so this reset runs before every test. Detail
        /// rows are deleted before headers, and stock rows before articles, and only rows whose
        /// code starts with PDX are touched.
        /// </summary>
        public PedidosTests()
        {
            E("DELETE FROM dbo.com_detalle_ordenpedido WHERE codigo_articulo LIKE 'PDX%'");
            E("DELETE FROM dbo.com_orden_pedidos WHERE numero_idcliente LIKE 'PDX%'");
            E("DELETE FROM dbo.com_articulos_sin_stock WHERE codigo LIKE 'PDX%'");
            E("DELETE FROM dbo.tbl_articulos WHERE codigo LIKE 'PDX%'");
            E("DELETE FROM dbo.tbl_bodegaproducto WHERE codigo LIKE 'PDX%'");
            E("DELETE FROM sap.tbl_StockSap WHERE ss_item_id LIKE 'PDX%'");
            E("DELETE FROM dbo.tbl_unidadmedida WHERE idunidadmedida LIKE 'PDX%'");
            E("DELETE FROM dbo.tbl_clientes WHERE numero_idcliente LIKE 'PDX%'");
            E("DELETE FROM cli.tbl_ClienteSAP WHERE cct_numero_id_cliente LIKE 'PDX%'");
            E("INSERT INTO dbo.tbl_unidadmedida (idunidadmedida, abreviatura) VALUES ('PDXU', 'UN')");
            E("INSERT INTO dbo.tbl_clientes (tipo_idcliente, numero_idcliente, vendedor, cod_ciudad, venta_minima_pedido) VALUES ('R', 'PDXC1', 'PDXV', '01', 1)");
            E("INSERT INTO cli.tbl_ClienteSAP (cct_numero_id_cliente, cct_codigo_sap) VALUES ('PDXC1', 'PDXSAP1')");
            // PDX2 has only 2 units in the local bodega, which is what makes the 5-unit lines in
            // later tests fall short. PDX1 and PDX3 have 100.
            Articulo("PDX1", 100, 100);
            Articulo("PDX2", 2, 100);
            Articulo("PDX3", 100, 100);
            // Tests below switch SAP mode on, so it is forced off here to keep each test
            // independent of the one before.
            Entorno.ModoSap(false);
        }

        /// <summary>
        /// Each article gets one row in each of three tables: the article (PVF 10, PVP 12, IVA flag
        /// 1), its bodega 001 stock, and the SAP snapshot for almacén 0001 and tienda 7000.
        /// </summary>
        static void Articulo(string codigo, int existencias, int stockSap, string status = "A", string psico = "N")
        {
            E("INSERT INTO dbo.tbl_articulos (Compania, codigo, descripcion, status, es_psicotropico, valor_POS, unidad_distribucion, PVF, PVP, PPP, iva) VALUES ('002', @p0, @p1, @p2, @p3, 1, 'PDXU', 10, 12, 9, 1)",
                codigo, "Art " + codigo, status, psico);
            E("INSERT INTO dbo.tbl_bodegaproducto (Compania, codigo, idbodega, existencias, reservados, min_existencias, ubicacion_despacho) VALUES ('002', @p0, '001', @p1, 0, 0, 'U1')", codigo, existencias);
            E("INSERT INTO sap.tbl_StockSap (ss_item_id, ss_almacen, ss_tienda, bp_stock_actual) VALUES (@p0, '0001', '7000', @p1)", codigo, stockSap);
        }

        /// <summary>
        /// Values must line up one-to-one with the column list in Detalle. Subtotal and total are
        /// both pvf × cantidad; for example, 10 units at 10 give 100. The pvp is pvf × 1.2, and
        /// bonificacion and convertibilidad stay 0.
        /// </summary>
        static object[] L(string codigo, int cantidad, decimal pvf = 10m, decimal descuento = 0m, string estado = "", int iva = 1)
        {
            return new object[] { codigo, cantidad, 0, iva, "002", "B" + codigo, "Art " + codigo, "PDXU", pvf, pvf * 1.2m, descuento, 0m, pvf * cantidad, pvf * cantidad, estado };
        }

        /// <summary>
        /// Column types come from the first row's values, so at least one row is required: filas[0]
        /// throws on an empty array. All rows must also use the same value types in each column.
        /// </summary>
        static DataTable Tabla(string nombre, string[] columnas, params object[][] filas)
        {
            DataTable t = new DataTable(nombre);
            for (int i = 0; i < columnas.Length; i++) t.Columns.Add(columnas[i], filas[0][i].GetType());
            foreach (object[] f in filas) t.Rows.Add(f);
            return t;
        }

        static DataTable Detalle(params object[][] lineas)
        {
            return Tabla("pedido_detalle", new[] { "codigo", "cantidad", "bonificacion", "iva", "compania", "codigo_barra", "DESCRIPCION", "ume", "pvf", "pvp", "descuento2", "convertibilidad", "subtotal", "total", "estado" }, lineas);
        }

        static DataSet Pedido(decimal minimo, params object[][] lineas)
        {
            return Pedido("PDXC1", minimo, lineas);
        }

        /// <summary>
        /// The order number is always PDX-OC1, so two saves in one test collide;
        /// PedidoRepetidoSeRechaza relies on this. The client row is sent in the DataSet whether or
        /// not the client exists in tbl_clientes.
        /// </summary>
        static DataSet Pedido(string cliente, decimal minimo, params object[][] lineas)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(Tabla("pedidos", new[] { "numero_pedido" }, new object[] { "PDX-OC1" }));
            ds.Tables.Add(Tabla("tbl_clientes", new[] { "tipo_idcliente", "numero_idcliente", "vendedor", "cod_ciudad", "venta_minima_pedido" }, new object[] { "R", cliente, "PDXV", "01", minimo }));
            ds.Tables.Add(Detalle(lineas));
            return ds;
        }

        /// <summary>
        /// The trailing 12 is passed to grabarpedido together with the seller PDXV and the two
        /// observation texts. The "obs aut" text later appears as observaciones_autorizacion when
        /// SAP credit approves the order.
        /// </summary>
        static string Grabar(DataSet ds) { return S.grabarpedido(ds, "1", "PDXV", "obs aut", "obs fact", 12m); }

        static DataTable Cabecera() { return Q("SELECT * FROM dbo.com_orden_pedidos WHERE numero_idcliente = 'PDXC1'"); }

        /// <summary>
        /// Checks the success prefix first, then reads the first header for PDXC1. It therefore
        /// assumes exactly one saved order for that client.
        /// </summary>
        static string Estado(string respuesta)
        {
            Assert.StartsWith("OK|Pedido guardado en estado ", respuesta);
            return (string)Cabecera().Rows[0]["estado_pedido"];
        }

        static DataTable SinStock() { return Q("SELECT * FROM dbo.com_articulos_sin_stock WHERE codigo LIKE 'PDX%' ORDER BY codigo"); }

        // A local-mode order below the client's minimum, the first on an empty com_orden_pedidos.
        [Fact]
        public void GrabarPedidoLocalGuardaEnEstadoPConTotalesYFaltantes()
        {
            const int siguiente = 1;

            // PDX2 asks for 5 while only 2 are in stock, so it is expected to leave the order and
            // land in com_articulos_sin_stock. PDX1 (10 × 10) and PDX3 (1 × 5, no IVA) remain.
            string r = Grabar(Pedido(1000m, L("PDX1", 10, descuento: 10m), L("PDX2", 5), L("PDX3", 1, 5m, iva: 0)));

            Assert.StartsWith("OK|Pedido guardado en estado P >" + siguiente + ">", r);
            Assert.Contains("Stock Matriz: 2", r);
            DataRow c = Cabecera().Rows[0];
            Assert.Equal(siguiente, Convert.ToInt64(c["numero_ordenpedido"]));
            Assert.Equal("P", c["estado_pedido"]);
            // The expected figures add up as subtotal 105 = 100 (PDX1) + 5 (PDX3), base_iva 100
            // from the IVA line, base_siniva 5 from the other, and total 117 = 105 + 12.
            Assert.Equal(117m, c["total"]);
            Assert.Equal(105m, c["subtotal"]);
            Assert.Equal(12m, c["total_iva"]);
            Assert.Equal(100m, c["base_iva"]);
            Assert.Equal(5m, c["base_siniva"]);
            Assert.Equal(10m, c["descuentos"]);
            Assert.Equal("PDX-OC1", c["opd_codigo_oc"]);
            Assert.Equal(new[] { "PDX1", "PDX3" }, Q("SELECT codigo_articulo FROM dbo.com_detalle_ordenpedido WHERE numero_ordenpedido = @p0 ORDER BY numero_item", siguiente)
                .Rows.Cast<DataRow>().Select(f => (string)f[0]));
            DataRow s = SinStock().Rows.Cast<DataRow>().Single();
            Assert.Equal("PDX2", s["codigo"]);
            Assert.Equal("FS", s["tipo"]);
            Assert.Equal(5, s["cantidad"]);
        }

        // Lines refused.
        [Fact]
        public void PrecioSobreVeintePorCientoDelPvfRechazaElPedido()
        {
            // A line price of 12.01 is just over PDX1's stored PVF of 10 raised by 20% (12), and
            // that alone refuses the whole order with no header written.
            Assert.Equal("Error|Revise la configuración regional de su máquina de pedido, artículo: PDX1", Grabar(Pedido(1000m, L("PDX1", 1, 12.01m))));
            Assert.Empty(Cabecera().Rows);
        }

        [Fact]
        public void CantidadCeroRechazaElPedido()
        {
            Assert.StartsWith("Error|La cantidad del producto Art PDX1 (PDX1) no puede ser menor o igual que cero(0).", Grabar(Pedido(1000m, L("PDX1", 0))));
            Assert.Empty(Cabecera().Rows);
        }

        [Fact]
        public void DescuentoSobre9999RechazaElPedido()
        {
            // 99.991 is the smallest value above the 99.99% limit with this many decimals.
            Assert.StartsWith("Error|El producto Art PDX1 (PDX1) no puede tener un descuento especial mayor al 99.99%", Grabar(Pedido(1000m, L("PDX1", 1, descuento: 99.991m))));
            Assert.Empty(Cabecera().Rows);
        }

        [Fact]
        public void PsicotropicoSobreDoceRechazaElPedido()
        {
            Articulo("PDX4", 100, 100, psico: "S");
            // PDX4 is flagged psicotrópico and ordered 13 times. PDX1 is valid, yet the whole
            // order is still refused.
            string r = Grabar(Pedido(1000m, L("PDX1", 1), L("PDX4", 13)));
            Assert.StartsWith("Error|El pedido Tiene el siguiente error", r);
            Assert.Contains("PDX4 Es un Psicotrópicos", r);
            Assert.Empty(Cabecera().Rows);
        }

        [Fact]
        public void SinLineasConStockNoGuardaYDaLaRazon()
        {
            // The only line is PDX2 at 5 units against 2 in stock, which leaves no detail to save.
            // The refusal message carries the same shortage text as a saved order.
            string r = Grabar(Pedido(1000m, L("PDX2", 5)));
            Assert.StartsWith("Error|El pedido no tiene detalle", r);
            Assert.Contains("Pedido Cantidad: 5 Bonificacion: 0 Stock Matriz: 2", r);
            Assert.Empty(Cabecera().Rows);
        }

        [Fact]
        public void LineasDeBackorderVanASinStock()
        {
            DataSet ds = Pedido(1000m, L("PDX1", 1));
            // A separate pedido_detalle_backorder table is added to the DataSet. Its line is
            // expected to be recorded as BO with its quantity of 7, while the normal PDX1 line is
            // saved as usual.
            ds.Tables.Add(Tabla("pedido_detalle_backorder", new[] { "codigo", "cantidad", "bonificacion" }, new object[] { "PDX3", 7, 1 }));
            Assert.Equal("P", Estado(Grabar(ds)));
            DataRow s = SinStock().Rows.Cast<DataRow>().Single();
            Assert.Equal("BO", s["tipo"]);
            Assert.Equal(7, s["cantidad"]);
        }

        // SAP stock, live and snapshot.
        [Fact]
        public void ModoSapUsaElStockEnLineaDeSap()
        {
            Entorno.ModoSap(true);
            // The SAP reply gives PDX1 50 and PDX3 3, overriding the snapshot of 100. PDX3's 5
            // units then exceed stock, and the SAP figure is stored in ass_stock_sap.
            Entorno.Sap("<Stock><Tienda>7000</Tienda><Almacen>0001</Almacen><ItemId>PDX1</ItemId><StockActual>50</StockActual></Stock>" +
                        "<Stock><Tienda>7000</Tienda><Almacen>0001</Almacen><ItemId>PDX3</ItemId><StockActual>3</StockActual></Stock>");
            string r = Grabar(Pedido(1000m, L("PDX1", 10), L("PDX3", 5)));
            Assert.Equal("P", Estado(r));
            Assert.Contains("Stock Matriz: 3", r);
            DataRow s = SinStock().Rows.Cast<DataRow>().Single();
            Assert.Equal("PDX3", s["codigo"]);
            Assert.Equal(3, s["ass_stock_sap"]);
            Assert.Equal(1, Convert.ToInt32(Q("SELECT COUNT(*) FROM dbo.com_detalle_ordenpedido WHERE codigo_articulo LIKE 'PDX%'").Rows[0][0]));
        }

        [Fact]
        public void ModoSapSinServicioUsaLaFotoDeStock()
        {
            Entorno.ModoSap(true);
            // With the SAP reply replaced by an incomplete one, the expected "Stock Matriz: 3" can
            // only come from this updated snapshot row.
            E("UPDATE sap.tbl_StockSap SET bp_stock_actual = 3 WHERE ss_item_id = 'PDX3'");
            Entorno.Sap("<Stock>");
            try
            {
                string r = Grabar(Pedido(1000m, L("PDX1", 10), L("PDX3", 5)));
                Assert.Equal("P", Estado(r));
                Assert.Contains("Stock Matriz: 3", r);
                Assert.Equal("PDX3", SinStock().Rows.Cast<DataRow>().Single()["codigo"]);
            }
            finally { Entorno.Sap(""); }
        }

        // Duplicate order and unknown client.
        [Fact]
        public void PedidoRepetidoSeRechaza()
        {
            string r = Grabar(Pedido(1000m, L("PDX1", 1)));
            Assert.Equal("P", Estado(r));
            // The expected message quotes the number the first save received, read back from the
            // header.
            Assert.Equal("Error|\nEl pedido PDX-OC1 ya fue guardado con el número " + Cabecera().Rows[0]["numero_ordenpedido"], Grabar(Pedido(1000m, L("PDX1", 1))));
            Assert.Single(Cabecera().Rows);
        }

        [Fact]
        public void ClienteDesconocidoSeRechaza()
        {
            // PDXNO was never inserted into tbl_clientes, although the DataSet carries a client
            // row for it.
            Assert.Equal("Error|\nEl cliente PDXNO no está registrado", Grabar(Pedido("PDXNO", 1000m, L("PDX1", 1))));
            Assert.Empty(Q("SELECT * FROM dbo.com_orden_pedidos WHERE numero_idcliente = 'PDXNO'").Rows);
        }

        // Order states.
        [Fact]
        public void ArticuloRestringidoDaEstadoAC()
        {
            Articulo("PDX5", 100, 100, status: "R");
            // One line for an article with status R is enough to move the whole order to AC.
            Assert.Equal("AC", Estado(Grabar(Pedido(1000m, L("PDX1", 1), L("PDX5", 1)))));
        }

        [Fact]
        public void LineaACDaEstadoAC()
        {
            // A line arriving already marked AC sets the order state to AC even with the minimum
            // at 1.
            Assert.Equal("AC", Estado(Grabar(Pedido(1m, L("PDX1", 1, estado: "AC")))));
        }

        [Fact]
        public void ModoLocalSobreElMinimoFallaEnElCredito()
        {
            // With the minimum at 1 in local mode, the same one-line order that saves as P under a
            // 1000 minimum fails in the credit step instead.
            Assert.StartsWith("Error|No grabo porque", Grabar(Pedido(1m, L("PDX1", 1))));
            Assert.Empty(Cabecera().Rows);
        }

        /// <summary>
        /// Sends a 10-unit PDX1 order with the minimum at 1 in SAP mode. PDX1 has 50 in stock in
        /// the reply, and the client's available credit is taken from the Cupo element. The result
        /// is "state|authorisation observations", read back from the header.
        /// </summary>
        static string Sap(string cupo, string partidas = "")
        {
            Entorno.ModoSap(true);
            Entorno.Sap("<Stock><Tienda>7000</Tienda><Almacen>0001</Almacen><ItemId>PDX1</ItemId><StockActual>50</StockActual></Stock>" +
                        "<Cupo><Cliente>PDXSAP1</Cliente><SaldoCupo>" + cupo + "</SaldoCupo></Cupo>" + partidas);
            string r = Grabar(Pedido(1m, L("PDX1", 10)));
            return Estado(r) + "|" + Cabecera().Rows[0]["observaciones_autorizacion"];
        }

        [Fact]
        public void SobreElCupoDaEstadoAF()
        {
            // The order is 100 plus 12 = 112, so 111.99 of credit is just short and the order goes
            // to AF.
            Assert.Equal("AF|SISTEMA: El total del pedido sobrepasa el crédito disponible para el Cliente", Sap("111.99"));
        }

        [Fact]
        public void DocumentosVencidosDanEstadoAF()
        {
            // Ample credit of 5000, but one Partidas entry whose due date lies in the past, which
            // is enough for AF.
            Assert.Equal("AF|SISTEMA: El Cliente tiene documentos vencidos", Sap("5000",
                "<Partidas><Sociedad>1000</Sociedad><Cliente>PDXSAP1</Cliente><NDocumento>1</NDocumento><ClaseDocumento>RV</ClaseDocumento>" +
                "<ClavedeContabilizacion>01</ClavedeContabilizacion><FechadeVencimiento>2024-01-15</FechadeVencimiento><ImporteML>10</ImporteML></Partidas>"));
        }

        [Fact]
        public void ConCupoYSinVencidosDaEstadoPD()
        {
            // Credit of exactly 112 equals the order total and passes. The user's observation text
            // is kept, and financial authorisation is recorded as Sistema.
            Assert.Equal("PD|obs aut", Sap("112"));
            Assert.Equal("Sistema", Cabecera().Rows[0]["autorizacion_financiera"]);
        }

        [Fact]
        public void ProductosEstadoRDevuelveSoloLosRestringidos()
        {
            Articulo("PDX5", 100, 100, status: "R");
            // The input is a comma-separated list with a trailing comma. Only codes whose article
            // status is R come back, and an empty list gives an empty string.
            Assert.Equal("PDX5", S.ProductosEstadoR("PDX1,PDX5,"));
            Assert.Equal("", S.ProductosEstadoR(""));
        }

        // Simulate the partition, nothing saved.
        [Fact]
        public void SimularParticionMarcaPedidoYFaltanteSinGuardar()
        {
            // The header table is empty and unnamed columns are absent; only the detail drives the
            // simulation. Each line yields a row with partition and message, and nothing is
            // written to sin stock.
            DataTable p = S.SimularParticionPedidos(new DataTable("pedidos_cab"), Detalle(L("PDX1", 10), L("PDX2", 5)));
            Assert.Equal(new[] { "PEDIDO|OK", "FS|Codigo Articulo: PDX2 Pedido Cantidad: 5 Bonificacion: 0 Stock Matriz: 2" },
                p.Rows.Cast<DataRow>().Select(f => f["particion"] + "|" + f["mensaje"]));
            Assert.Empty(SinStock().Rows);
        }

        [Fact]
        public void SimularParticionEnModoSapUsaElStockDeSap()
        {
            Entorno.ModoSap(true);
            Entorno.Sap("<Stock><Tienda>7000</Tienda><Almacen>0001</Almacen><ItemId>PDX1</ItemId><StockActual>4</StockActual></Stock>");
            DataTable p = S.SimularParticionPedidos(new DataTable("pedidos_cab"), Detalle(L("PDX1", 10), L("PDX2", 5)));
            // PDX1's SAP stock of 4 is below the 10 ordered, so it is FS. PDX2 has no Stock
            // element in the reply, so its partition is empty and its message reports the SAP
            // failure.
            Assert.Equal(new[] { "FS", "" }, p.Rows.Cast<DataRow>().Select(f => f["particion"].ToString()));
            Assert.Contains("Stock Matriz: 4", p.Rows[0]["mensaje"].ToString());
            Assert.Contains("No se puede recuperar del servicio SAP", p.Rows[1]["mensaje"].ToString());
            Assert.Empty(SinStock().Rows);
        }
    }
}
