/*
 * Integration tests that drive ws_comercial2.Service1 against a live database for client
 * receivables (local and SAP), collection receipts with their mail, and cash and cheque deposits.
 * Every row the tests create is marked with a CBR/cbr prefix, or CB for bank rows, so the
 * constructor can delete exactly those rows before each test. Helpers either seed rows directly
 * with SQL (Recibo, raw INSERTs) or build the DataTables the service expects (Tabla, Deposito).
 * Tests then call the service and read the tables back to check what was written. Mail is checked
 * through captured files that are matched by a subject unique to each test instance.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace LogicaDatos2.Tests
{
    // Client receivables, collection receipts and deposits; own rows use CBR/cbr prefixes.
    static class Tablas
    {
        /// <summary>
        /// Turns a DataTable's rows into an array so tests can use LINQ and Single() on them.
        /// </summary>
        public static DataRow[] Filas(this DataTable t) => t.Rows.Cast<DataRow>().ToArray();
    }

    /// <summary>
    /// xUnit makes a new instance of this class for every test, so the constructor cleanup and the
    /// random subject in asunto apply to one test only.
    /// </summary>
    public class CobrosTests
    {
        const string Usr = "cbr_usr1", Ok = "Se envio Correctamente el Correo a los siguientes emails:\n", ErrBdd = "Error al insertar en la BDD, Intente nuevamente...";
        static readonly ws_comercial2.Service1 Ws = new ws_comercial2.Service1();

        public CobrosTests()
        {
            // Deletes only marked rows. Receipts are caught either by a CBR sequence or by a cbr
            // user, because some tests seed only one of the two. Without this step
            // duplicate-sequence checks and single-row assertions would see rows left by earlier
            // runs.
            foreach (string sql in new[] {
                "dbo.com_tbl_RegistroReciboPago WHERE rrp_secuencial LIKE 'CBR%' OR rrp_usuario LIKE 'cbr%'",
                "com.tbl_DepositosRecibosCobro WHERE dep_secuencial LIKE 'CBR%'",
                "dbo.com_tbl_AdministracionSecuencialRecibos WHERE asr_usuario_vendedor LIKE 'cbr%'",
                "dbo.tbl_cxcobrar WHERE numero_idcliente LIKE 'CBR%'",
                "dbo.tbl_cxpagar WHERE numero_idcliente LIKE 'CBR%'",
                "cli.tbl_ClienteSAP WHERE cct_numero_id_cliente LIKE 'CBR%'",
                "dbo.tbl_maestrofact WHERE serie_factura LIKE '002FCBR%'",
                "dbo.tbl_clientes WHERE numero_idcliente LIKE 'CBR%'",
                "EasyContabilidad.dbo.BCO_BANCO WHERE banco LIKE 'CB%'",
                "EasyContabilidad.dbo.BCO_CUENTA WHERE cuenta LIKE 'CB%'" })
                Sql("DELETE FROM " + sql);
        }

        /// <summary>
        /// Seeds one receipt line directly, without going through the service. The defaults give an
        /// active, cash receipt of 10 that is pending deposit, at order 1, for the current user.
        /// Receipts with the same sequence and different orden values make up one multi-line
        /// receipt.
        /// </summary>
        static void Recibo(string sec, string tipo = "EFECTIVO", decimal valor = 10m, int orden = 1, string posf = "N", string cheque = "",
            string estado = "ACTIVO", string deposito = "PENDIENTE DEPOSITO", string doc = "", string serie = "", string imp = "", string usr = Usr, DateTime? fecha = null)
        {
            // The client RUC is always CBR7C1, the same client Tabla and Deposito use, so filters
            // on that client match.
            Sql("INSERT INTO dbo.com_tbl_RegistroReciboPago (rrp_secuencial, rrp_tipo_pago, rrp_valor_acobrar, rrp_orden, rrp_posfechado, rrp_nro_cheque, " +
                "rrp_estado_secuencial, rrp_estado_deposito, rrp_nro_documento, rrp_serie_factura, rrp_impuesto, rrp_usuario, rrp_fecha_registro, rrp_ruc_cliente) " +
                "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, 'CBR7C1')",
                sec, tipo, valor, orden, posf, cheque, estado, deposito, doc, serie, imp, usr, fecha ?? DateTime.Now);
        }

        static decimal D(object o) => Convert.ToDecimal(o);
        static void Sql(string sql, params object[] v) => Entorno.Ejecutar(sql, v);

        /// <summary>
        /// Sorted by rrp_orden, so Rows[0] is always the order-1 line of a multi-line receipt.
        /// </summary>
        static DataTable Rrp(string sec) =>
            Entorno.Consultar("SELECT * FROM dbo.com_tbl_RegistroReciboPago WHERE rrp_secuencial = @p0 ORDER BY rrp_orden", sec);

        // The receipt as the app sends it: 29 string columns read by index (see Insertar_RegistrosPagos).
        static DataTable Tabla(string sec, string estado = "ACTIVO", string orden = "1")
        {
            // The table's columns have no real names. Only their position matters: index 13
            // (25.50) ends up as rrp_valor_acobrar, 16 is the sequence, 17 the state and 27 the
            // order. Passing orden "x" makes the row impossible to store, which the tests use to
            // force the database-error reply.
            DataTable t = new DataTable("recibo");
            for (int i = 0; i < 29; i++) t.Columns.Add("c" + i);
            t.Rows.Add(new object[] { Usr, "Vendedor CBR", "CBR7C1", "Cliente CBR", "EFECTIVO", "001-001-1", "", "", "", "", "0", "100.00", "100.00", "25.50",
                "2024-01-15", "", sec, estado, "", "", "", "", "2024-01-15", "", "N", "PENDIENTE DEPOSITO", "002F001-001-1", orden, "" });
            return t;
        }

        /// <summary>
        /// Picks the captured mail whose text contains this test's subject, so parallel or earlier
        /// tests never match. It returns null when no mail was sent. The file is deleted after
        /// reading, so a second call for the same mail returns null.
        /// </summary>
        string Correo()
        {
            string f = Entorno.Correos().FirstOrDefault(x => File.ReadAllText(x).Contains(asunto)), texto = f == null ? null : File.ReadAllText(f);
            if (f != null) File.Delete(f);
            return texto;
        }

        /// <summary>
        /// Ten hex characters from a new GUID, giving each test instance its own mail subject.
        /// </summary>
        readonly string asunto = "CBR-" + Guid.NewGuid().ToString("N").Substring(0, 10);

        /// <summary>
        /// Builds one SAP open-item element with twelve children in a fixed order. Names and values
        /// are paired by index, so the two arrays must stay the same length and order. Sociedad is
        /// always 1000, and the client defaults to CBRS1, the SAP code FacturasSap maps to.
        /// </summary>
        static string P(string nd, string clase, string clave, string imp, string num = "", string ref3 = "", string asig = "", string refFac = "", string comp = "", string cli = "CBRS1")
        {
            string[] v = { "1000", cli, nd, num, clase, clave, ref3, asig, refFac, comp, "2024-01-15", imp };
            string[] n = "Sociedad Cliente NDocumento NumeroDocumento ClaseDocumento ClavedeContabilizacion ClavedeRef3 Asignacion ReferenciaFactura DocumentoCompensacion FechaDocumento ImporteML".Split(' ');
            return "<Partidas>" + string.Concat(n.Select((x, i) => $"<{x}>{v[i]}</{x}>")) + "</Partidas>";
        }

        static DataTable FacturasSap(params string[] partidas)
        {
            // Links local client CBR6S1 to SAP client CBRS1. Without this link the service returns
            // null instead of a table.
            Sql("INSERT INTO cli.tbl_ClienteSAP VALUES ('CBR6S1', 'CBRS1')");
            // The concatenated items become the SAP response that the following service call
            // reads.
            Entorno.Sap(string.Concat(partidas));
            return Ws.CargarFacturasClientesSAP("CBR6S1");
        }

        /// <summary>
        /// Finds the one invoice row for the series and checks that Saldo equals valor_apagar minus
        /// valor_pagado. For example, 150 billed with 40 paid must show a balance of 110.
        /// </summary>
        static void Factura(DataTable t, string serie, decimal apagar, decimal pagado, string tipo)
        {
            DataRow r = t.Select("serie_factura = '" + serie + "'").Single();
            Assert.Equal(apagar, D(r["valor_apagar"]));
            Assert.Equal(pagado, D(r["valor_pagado"]));
            Assert.Equal(apagar - pagado, D(r["Saldo"]));
            Assert.Equal(tipo, r["tipodocumento"]);
        }

        // Client receivables.
        [Fact]
        public void FacturasClientesPendientesACreditoPorFecha()
        {
            // Column order is series, date, 100 billed, 30 paid, then two fixed values, NULL,
            // state, type and the client. Only rows in state P with type C should be listed.
            string sql = "INSERT INTO dbo.tbl_cxcobrar VALUES (@p0, @p1, 100, 30, 7, NULL, @p2, @p3, 'CBR6C1')";
            Sql(sql, "001-CBR-2", new DateTime(2024, 2, 1), "P", "C");
            Sql(sql, "001-CBR-1", new DateTime(2024, 1, 1), "P", "C");
            Sql(sql, "001-CBR-3", new DateTime(2024, 1, 5), "C", "C");
            // Row 3 has state C and row 4 has type R, so only the first two rows qualify. They
            // come back ordered by date, so 001-CBR-1 comes before 001-CBR-2 even though it was
            // inserted later.
            Sql(sql, "001-CBR-4", new DateTime(2024, 1, 6), "P", "R");
            DataTable t = Ws.CargarFacturasClientes("CBR6C1");
            Assert.Equal(new[] { "001-CBR-1", "001-CBR-2" }, t.Filas().Select(r => r["serie_factura"].ToString()));
            Assert.Equal(30m, D(t.Rows[0]["valor_pagado"]));
        }

        [Fact]
        public void FacturasSapRestaLoPagado()
        {
            // A DZ payment that points at invoice 9001 through ReferenciaFactura reduces it: 150
            // billed, 40 paid. The series is taken from NumeroDocumento.
            Factura(FacturasSap(P("9001", "RV", "01", "150.00", num: "001-001-100"), P("9101", "DZ", "15", "40.00", refFac: "9001")), "001-001-100", 150m, 40m, "RV");
        }

        [Fact]
        public void FacturasSapSinOtrasClasesClaves14y11NiCompensadas()
        {
            // Excluded as invoices are RV items with key 14 or 11, an RV item with a compensation
            // document, a DZ item standing alone, and any other class. Only the CD item 9205
            // remains. With no NumeroDocumento, the document number itself serves as its series.
            DataTable t = FacturasSap(P("9201", "RV", "14", "10"), P("9202", "RV", "11", "10"), P("9203", "RV", "01", "10", comp: "5000"), P("9204", "DZ", "01", "10"),
                P("9205", "CD", "01", "90"), P("9206", "DZ", "15", "10", refFac: "9205"), P("9207", "DZ", "15", "20", refFac: "9205", ref3: "COMPENSADO"),
                P("9208", "DZ", "15", "5", refFac: "9205", comp: "5001"));
            Assert.Equal(1, t.Rows.Count);
            // Of the three DZ payments on 9205, only 9206 counts. 9207 is marked COMPENSADO in
            // ClavedeRef3 and 9208 has a compensation document, so the amount paid is 10.
            Factura(t, "9205", 90m, 10m, "CD");
        }

        [Fact]
        public void FacturasSapClave04Con002FSumaAbiertas()
        {
            // With key 04 and a ClavedeRef3 that starts with 002F, that reference becomes the
            // series. Only the open DZ payment (50) counts as paid; the one marked COMPENSADO (30)
            // does not.
            Factura(FacturasSap(P("9301", "RV", "04", "200", num: "X", ref3: "002F001-002-7"), P("9302", "DZ", "15", "50", refFac: "9301"),
                P("9303", "DZ", "15", "30", refFac: "9301", ref3: "COMPENSADO")), "002F001-002-7", 200m, 50m, "RV");
        }

        [Fact]
        public void FacturasSapClave04SumaRVCompensadas()
        {
            // For an RV with key 04, the amount paid is the sum of the compensated RV key-11
            // items: 60 with a compensation document plus 40 marked COMPENSADO gives 100. The open
            // RV item (15) and the compensated DZ item (25) are left out, and the key-11 items do
            // not appear as invoices themselves.
            DataTable t = FacturasSap(P("9401", "RV", "04", "300", num: "X", ref3: "001-003-9"), P("9402", "RV", "11", "60", refFac: "9401", comp: "5002"),
                P("9403", "RV", "11", "40", refFac: "9401", ref3: "COMPENSADO"), P("9404", "DZ", "15", "25", refFac: "9401", comp: "5003"),
                P("9405", "RV", "11", "15", refFac: "9401"));
            Assert.Equal(1, t.Rows.Count);
            Factura(t, "001-003-9", 300m, 100m, "RV");
        }

        [Fact]
        public void FacturasSapNTUsaAsignacionYCDCompensadas()
        {
            // An NT invoice takes its series from Asignacion. Only the CD item marked COMPENSADO
            // (30) counts as paid; the open CD item and the compensated DZ item do not.
            Factura(FacturasSap(P("9501", "NT", "01", "80", num: "Y", asig: "NT-CBR-1"), P("9502", "CD", "11", "30", refFac: "9501", ref3: "COMPENSADO"),
                P("9503", "CD", "11", "10", refFac: "9501"), P("9504", "DZ", "15", "5", refFac: "9501", ref3: "COMPENSADO")), "NT-CBR-1", 80m, 30m, "NT");
        }

        [Fact]
        public void FacturasSapDYSumaDGCompensadas()
        {
            // A DY invoice sums only the DG items that have a compensation document (70). The open
            // DG item (20) and the DZ item (10) are ignored.
            Factura(FacturasSap(P("9601", "DY", "04", "120", num: "Z", ref3: "DY-CBR"), P("9602", "DG", "15", "70", refFac: "9601", comp: "5004"),
                P("9603", "DG", "15", "20", refFac: "9601"), P("9604", "DZ", "15", "10", refFac: "9601", comp: "5005")), "DY-CBR", 120m, 70m, "DY");
        }

        [Fact]
        public void FacturasSapVaciaONullSinCliente()
        {
            // The client is mapped, but every item belongs to another SAP client, so the result is
            // an empty table. A client with no mapping gets null.
            DataTable t = FacturasSap(P("9701", "RV", "01", "10", cli: "CBRS-OTRO"));
            Assert.Equal(0, t.Rows.Count);
            Assert.Null(Ws.CargarFacturasClientesSAP("CBR6-NADIE"));
        }

        [Fact]
        public void FacturasSap2DaLasPartidas()
        {
            Sql("INSERT INTO cli.tbl_ClienteSAP VALUES ('CBR6S2', 'CBRS2')");
            // The third item uses the default SAP client CBRS1, so it must not appear for CBRS2.
            // Open invoices and DZ payments both come back unfiltered.
            Entorno.Sap(P("9801", "RV", "01", "10", cli: "CBRS2") + P("9802", "DZ", "15", "5", cli: "CBRS2") + P("9803", "RV", "01", "7"));
            var r = Ws.CargarFacturasClientesSAP2("CBR6S2");
            Assert.Equal(new[] { "9801", "9802" }, r.PartAbiertasClientesResult.Select(p => p.NDocumento).OrderBy(x => x));
            Assert.Null(Ws.CargarFacturasClientesSAP2("CBR6-NADIE"));
        }

        [Fact]
        public void CupoSapONoDisponible()
        {
            Entorno.Sap("<Cupo><Cliente>CBRS9</Cliente><SaldoCupo>1000.50</SaldoCupo></Cupo>");
            // The credit line comes back as the decimal formatted in the current culture. An
            // unknown client gets the fixed text "No disponible".
            Assert.Equal(1000.50m.ToString(), Ws.CupoSAP("CBRS9"));
            Assert.Equal("No disponible", Ws.CupoSAP("CBRS-NADIE"));
        }

        [Fact]
        public void NotaCreditoPendienteConSaldo()
        {
            // Two payable rows share one document (50 billed, 20 paid) but differ in the type
            // passed as the second value. Only one row is returned, with a total of 50 − 20 = 30.
            string sql = "INSERT INTO dbo.tbl_cxpagar VALUES ('CBR-NC9', 50, 20, @p0, @p1, 'P', 'CBR6C1')";
            Sql(sql, DateTime.Now, "R");
            Sql(sql, DateTime.Now, "F");
            DataTable t = Ws.BuscarNotaCredito("CBR6C1", "CBR-NC9");
            Assert.Equal(30m, D(t.Filas().Single()["total_factura"]));
            Assert.Equal(0, Ws.BuscarNotaCredito("CBR6C1", "CBR-NC0").Rows.Count);
        }

        [Fact]
        public void FacturaMatrizConOSinPrefijo002F()
        {
            // Only the prefixed series is stored. The search must find it both without the 002F
            // prefix and with it.
            Sql("INSERT INTO dbo.tbl_maestrofact (serie_factura, subtotal, ValorIva, totalfactura) VALUES ('002FCBR-001', 100, 12, 112)");
            DataRow r = Ws.FacturaMatriz("CBR-001").Filas().Single();
            Assert.Equal("002FCBR-001", r["seriefactura"]);
            Assert.Equal(112m, D(r["totalfactura"]));
            Assert.Equal(1, Ws.FacturaMatriz("002FCBR-001").Rows.Count);
        }

        [Fact]
        public void RetencionPorFacturaEImpuesto()
        {
            // A RETENCION receipt is matched on both the invoice series and the tax code, so IR is
            // found and IVA is not.
            Recibo("CBR-601", tipo: "RETENCION", serie: "002FCBR-V1", imp: "IR");
            Assert.True(Ws.VerificarRetencionImpuesto("002FCBR-V1", "IR"));
            Assert.False(Ws.VerificarRetencionImpuesto("002FCBR-V1", "IVA"));
        }

        [Fact]
        public void NotasCreditoAlmacenadasActivas()
        {
            // NC1 is stored twice, NC2 is annulled and NC3 is not a credit-note receipt. The
            // result must hold NC1 exactly once. The StartsWith filter ignores rows that do not
            // belong to these tests.
            Recibo("CBR-611", tipo: "NOTA DE CRÉDITO", doc: "CBR-NC1");
            Recibo("CBR-612", tipo: "NOTA DE CRÉDITO", doc: "CBR-NC1");
            Recibo("CBR-613", tipo: "NOTA DE CRÉDITO", doc: "CBR-NC2", estado: "ANULADO");
            Recibo("CBR-614", doc: "CBR-NC3");
            Assert.Equal(new[] { "CBR-NC1" }, Ws.NotasCreditoAlmacenadas().Where(d => d.StartsWith("CBR-NC")));
        }

        // Collection receipts.
        [Fact]
        public void CobrosGuardaYEnvia()
        {
            // The receipt is stored before the mail is sent. The reply text ends with only the
            // copy address that differs from the recipient, and the captured mail contains the
            // fixed sender address asserted below.
            string r = Ws.enviaremail_cobros("a@cbr.example", "a@cbr.example;b@cbr.example", asunto, "detalle", Tabla("CBR-701"));
            Assert.Equal(Ok + "b@cbr.example", r);
            Assert.Equal(25.50m, D(Rrp("CBR-701").Filas().Single()["rrp_valor_acobrar"]));
            Assert.Contains("avisos.cobros@distribuidora.example", Correo());
        }

        [Fact]
        public void CobrosGuardaAunqueElCorreoFalle()
        {
            // An invalid recipient makes the reply start with "Error: ", yet the row is still
            // saved and no mail file is produced.
            string r = Ws.enviaremail_cobros("no es correo", "", asunto, "detalle", Tabla("CBR-702"));
            Assert.StartsWith("Error: ", r);
            Assert.Equal(1, Rrp("CBR-702").Rows.Count);
            Assert.Null(Correo());
        }

        [Fact]
        public void CobrosSecuencialDuplicado()
        {
            // With the sequence already stored, the call stops before sending. The row count stays
            // at 1 and there is no mail.
            Recibo("CBR-703");
            Assert.Equal("Error: secuencial duplicado.", Ws.enviaremail_cobros("a@cbr.example", "", asunto, "d", Tabla("CBR-703")));
            Assert.Equal(1, Rrp("CBR-703").Rows.Count);
            Assert.Null(Correo());
        }

        [Fact]
        public void CobrosSinGuardarNoEnvia()
        {
            // When the insert fails (orden "x"), no row is stored and no mail is sent.
            Assert.Equal(ErrBdd, Ws.enviaremail_cobros("a@cbr.example", "", asunto, "d", Tabla("CBR-704", orden: "x")));
            Assert.Equal(0, Rrp("CBR-704").Rows.Count);
            Assert.Null(Correo());
        }

        [Fact]
        public void SinGuardarEnviaYNoGuarda()
        {
            // Mails the receipt but never writes it. The reply lists the recipient and both copies
            // in the exact layout asserted.
            string r = Ws.enviaremail_cobros_singuardar("a@cbr.example", "b@cbr.example;c@cbr.example", asunto, "d", Tabla("CBR-705"));
            Assert.Equal(Ok + "a@cbr.exampleb@cbr.example\nc@cbr.example", r);
            Assert.Contains("c@cbr.example", Correo());
            Assert.Equal(0, Rrp("CBR-705").Rows.Count);
        }

        [Fact]
        public void SinGuardarReintentaSinCopia()
        {
            // An invalid copy list still yields success, listing only the recipient. The captured
            // mail includes the fixed systems address asserted.
            string r = Ws.enviaremail_cobros_singuardar("a@cbr.example", "copia invalida", asunto, "d", Tabla("CBR-706"));
            Assert.Equal(Ok + "a@cbr.example", r);
            Assert.Contains("sistemas.cobros@distribuidora.example", Correo());
        }

        [Fact]
        public void AnularGuarda()
        {
            // AnularSecuencial stores the receipt with the state carried in the table, here
            // ANULADO.
            Assert.Equal("OK", Ws.AnularSecuencial(Tabla("CBR-711", estado: "ANULADO")));
            Assert.Equal("ANULADO", Rrp("CBR-711").Rows[0]["rrp_estado_secuencial"]);
        }

        [Fact]
        public void AnularYaRegistradoEsDuplicado()
        {
            // If the sequence already exists, the call reports a duplicate and leaves the stored
            // line ACTIVO instead of annulling it.
            Recibo("CBR-712");
            Assert.Equal("Error: secuencial duplicado.", Ws.AnularSecuencial(Tabla("CBR-712", estado: "ANULADO")));
            Assert.Equal("ACTIVO", Rrp("CBR-712").Filas().Single()["rrp_estado_secuencial"]);
        }

        [Fact]
        public void AnularErrorDeBdd()
        {
            Assert.Equal(ErrBdd, Ws.AnularSecuencial(Tabla("CBR-713", estado: "ANULADO", orden: "x")));
        }

        [Fact]
        public void SecuencialesActivos()
        {
            // Columns are id, user, first, last and current number, then state. Only the ACTIVO
            // range (1–100, current 5) should be found.
            string sql = "INSERT INTO dbo.com_tbl_AdministracionSecuencialRecibos VALUES (@p0, 'cbr_usr1', @p1, @p2, @p3, @p4)";
            Sql(sql, 1, 1, 100, 5, "ACTIVO");
            Sql(sql, 2, 101, 200, 150, "INACTIVO");
            DataRow r = Ws.SecuencialesVendedor("V1", Usr).Filas().Single();
            Assert.Equal(100, Convert.ToInt32(r["asr_secuencial_final"]));
            // Returns the current number of the active range as text, and an empty string for a
            // user without one.
            Assert.Equal("5", Ws.SecuencialAsignado(Usr));
            Assert.Equal("", Ws.SecuencialAsignado("cbr_nadie"));
        }

        [Fact]
        public void CorreoYTotalPorSecuencialYUsuario()
        {
            // The third line belongs to another user, so the lookup by sequence and user finds two
            // lines and totals 25.50 + 10 = 35.50.
            Recibo("CBR-721", valor: 25.50m);
            Recibo("CBR-721", valor: 10m, orden: 2);
            Recibo("CBR-721", valor: 99m, usr: "cbr_usr2");
            Assert.Equal(2, Ws.RecuperarCorreo("CBR-721", Usr).Rows.Count);
            Assert.Equal(35.50m, D(Ws.ObtenerTotal("CBR-721", Usr).Rows[0][0]));
        }

        [Fact]
        public void SecuencialesYUsuariosSinRepetir()
        {
            // Inserted out of order and with CBR-731 twice. The service must return each sequence
            // once, sorted ascending, and list the user once.
            Recibo("CBR-732");
            Recibo("CBR-731");
            Recibo("CBR-731", orden: 2);
            Assert.Equal(new[] { "CBR-731", "CBR-732" }, Ws.ObtenerSecuenciales(Usr).Filas().Select(r => r[0].ToString()));
            Assert.Single(Ws.ObtenerUsuarios().Filas().Where(r => r[0].ToString() == Usr));
        }

        [Fact]
        public void RecibosDelUsuario()
        {
            Recibo("CBR-741");
            Recibo("CBR-742", usr: "cbr_usr2");
            Assert.Equal("CBR-741", Ws.RecibosDeCobro(Usr).Filas().Single()["rrp_secuencial"]);
        }

        [Fact]
        public void RecibosFiltrosAgrupaYFiltraFechas()
        {
            // The client row supplies the names the filtered report shows for client CBR7C1.
            Sql("INSERT INTO dbo.tbl_clientes (numero_idcliente, nombre_razon, nombre_comercial) VALUES ('CBR7C1', 'Razon CBR', 'Comercial CBR')");
            Recibo("CBR-751", valor: 50m, fecha: new DateTime(2023, 3, 1));
            Recibo("CBR-751", valor: 30m, orden: 2, fecha: new DateTime(2023, 3, 1));
            Recibo("CBR-752", valor: 8m);
            // CBR-751 has two lines of an earlier year, CBR-752 is dated now, and CBR-753 is
            // annulled and must not appear. The rows are grouped per receipt number, newest first.
            Recibo("CBR-753", valor: 8m, estado: "ANULADO");
            DataTable t = Ws.RecibosDeCobroFiltros(Usr, "", "");
            Assert.Equal(new[] { "CBR-752", "CBR-751" }, t.Filas().Select(r => r["N. RC"].ToString()));
            Assert.Equal(40m.ToString("N2"), t.Rows[1]["VALOR TOTAL"]);
            // A date range keeps only receipts registered inside it, so only the earlier CBR-751
            // remains.
            t = Ws.RecibosDeCobroFiltros(Usr, "2023-01-01", "2023-12-31");
            Assert.Equal("CBR-751", t.Filas().Single()["N. RC"]);
        }

        [Fact]
        public void ActualizarEstado()
        {
            Recibo("CBR-761");
            // The call updates both the state and the annulment note and replies "ok".
            Assert.Equal("ok", Ws.ActualizarEstadoReciboCobro("ANULADO", "CBR-761", "mal digitado"));
            DataRow r = Rrp("CBR-761").Rows[0];
            Assert.Equal("ANULADO", r["rrp_estado_secuencial"]);
            Assert.Equal("mal digitado", r["rrp_observacion_anulacion"]);
        }

        [Fact]
        public void ActualizarEstadoError()
        {
            Recibo("CBR-762");
            // A 40-character state cannot be stored. The reply is then not "ok" and the receipt
            // keeps its ACTIVO state.
            Assert.NotEqual("ok", Ws.ActualizarEstadoReciboCobro(new string('X', 40), "CBR-762", "x"));
            Assert.Equal("ACTIVO", Rrp("CBR-762").Rows[0]["rrp_estado_secuencial"]);
        }

        // Deposits.
        static DataTable Deposito(string sec, object valor = null, string orden = "1")
        {
            // Builds the deposit row by position: sequence, client, name, value, bank, a blank
            // field, account, number, date and order. Column 3 takes the type of the value passed,
            // so a test can send a real decimal or a text that cannot be converted. When no value
            // is given it defaults to the string "10".
            DataTable t = new DataTable("deposito");
            for (int i = 0; i < 10; i++) t.Columns.Add("c" + i, i == 3 && valor != null ? valor.GetType() : typeof(string));
            t.Rows.Add(new object[] { sec, "CBR7C1", "Cliente CBR", valor ?? "10", "PICHINCHA", "", "3257214904", "123", "2024-03-01", orden });
            return t;
        }

        /// <summary>
        /// Lists pending deposits as "sequence/order" pairs so assertions can check single lines of
        /// a receipt.
        /// </summary>
        static string[] Pendientes() => Ws.Depositos(Usr).Filas().Select(r => r["rrp_secuencial"] + "/" + r["rrp_orden"]).ToArray();

        [Fact]
        public void DepositosEfectivoPendiente()
        {
            Recibo("CBR-801", valor: 12.5m);
            DataRow r = Ws.Depositos(Usr).Filas().Single();
            Assert.Equal("CBR-801", r["rrp_secuencial"]);
            Assert.Equal(12.5m, D(r["rrp_valor_acobrar"]));
        }

        [Fact]
        public void DepositosSoloEfectivoYChequesAlDia()
        {
            // Only cash, or cheques that are not postdated, in active receipts can be deposited.
            // The postdated cheque, the transfer and the annulled cash receipt are left out. An
            // empty cheque number is shown as NA.
            Recibo("CBR-802", tipo: "CHEQUE");
            Recibo("CBR-803", tipo: "CHEQUE", posf: "S", cheque: "55");
            Recibo("CBR-804", tipo: "TRANSFERENCIA");
            Recibo("CBR-805", estado: "ANULADO");
            DataRow r = Ws.Depositos(Usr).Filas().Single();
            Assert.Equal("CBR-802", r["rrp_secuencial"]);
            Assert.Equal("NA", r["rrp_nro_cheque"]);
        }

        [Fact]
        public void DepositosSinDepositados()
        {
            Recibo("CBR-806");
            Recibo("CBR-806", orden: 2);
            Sql("INSERT INTO com.tbl_DepositosRecibosCobro (dep_secuencial, dep_orden) VALUES ('CBR-806', 1)");
            Assert.Equal(new[] { "CBR-806/2" }, Pendientes());
        }

        [Fact]
        public void InsertarDepositosCompleta()
        {
            Recibo("CBR-811");
            CultureInfo cultura = Thread.CurrentThread.CurrentCulture;
            // Runs under a culture whose decimal separator is a comma to check that the decimal
            // value 10.25 is stored unchanged. The finally block restores the culture so other
            // tests are unaffected.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("es-EC");
            try { Assert.Equal("OK", Ws.InsertarDepositos(Deposito("CBR-811", 10.25m), "")); }
            finally { Thread.CurrentThread.CurrentCulture = cultura; }
            DataRow d = Entorno.Consultar("SELECT * FROM com.tbl_DepositosRecibosCobro WHERE dep_secuencial = 'CBR-811'").Filas().Single();
            Assert.Equal(10.25m, D(d["dep_valor"]));
            Assert.Equal("3257214904", d["dep_cuenta"]);
            // With an empty second argument, the receipt line is marked REGISTRO COMPLETO.
            Assert.Equal("REGISTRO COMPLETO", Rrp("CBR-811").Rows[0]["rrp_estado_deposito"]);
        }

        [Fact]
        public void InsertarDepositosParcial()
        {
            Recibo("CBR-812", deposito: "SIN REGISTRO");
            Recibo("CBR-812", orden: 2, deposito: "SIN REGISTRO");
            // Passing the sequence as the second argument sets only the order-1 line back to
            // PENDIENTE DEPOSITO. The order-2 line keeps SIN REGISTRO.
            Assert.Equal("OK", Ws.InsertarDepositos(Deposito("CBR-812"), "CBR-812"));
            DataTable t = Rrp("CBR-812");
            Assert.Equal("PENDIENTE DEPOSITO", t.Rows[0]["rrp_estado_deposito"]);
            Assert.Equal("SIN REGISTRO", t.Rows[1]["rrp_estado_deposito"]);
        }

        [Fact]
        public void InsertarDepositosError()
        {
            Recibo("CBR-813");
            // A value of "diez" cannot be converted. The reply starts with "ERROR: ", no deposit
            // row is written, and the receipt state does not change.
            Assert.StartsWith("ERROR: ", Ws.InsertarDepositos(Deposito("CBR-813", "diez"), ""));
            Assert.Equal(0, Entorno.Consultar("SELECT * FROM com.tbl_DepositosRecibosCobro WHERE dep_secuencial = 'CBR-813'").Rows.Count);
            Assert.Equal("PENDIENTE DEPOSITO", Rrp("CBR-813").Rows[0]["rrp_estado_deposito"]);
        }

        [Fact]
        public void CuentasActivasSinRepetir()
        {
            string sql = "INSERT INTO EasyContabilidad.dbo.BCO_BANCO VALUES (@p0, @p1, @p2)";
            Sql(sql, "CB1", "CBR BANCO A", "A");
            // The same active bank is inserted twice and an inactive one once. The list must
            // contain CB1 only, exactly once.
            Sql(sql, "CB1", "CBR BANCO A", "A");
            Sql(sql, "CB2", "CBR BANCO B", "I");
            Assert.Equal(new[] { "CB1" }, Ws.Cuentas().Filas().Select(r => r["banco"].ToString()).Where(b => b.StartsWith("CB")));
        }

        [Fact]
        public void BancosListaFija()
        {
            // The account row inserted here must not change the result: the service returns the
            // same 21 entries in a fixed order.
            Sql("INSERT INTO EasyContabilidad.dbo.BCO_CUENTA VALUES ('CB9', 'CBR CUENTA', '1', 'A')");
            DataTable t = Ws.Bancos();
            Assert.Equal(21, t.Rows.Count);
            Assert.Equal("1100007001", t.Rows[0]["cuenta"]);
            Assert.Equal("JARDIN AZUAYO", t.Rows[20]["descripcion"]);
        }
    }
}
