/*
 * Tests for the other endpoints of ws_comercial and ws_comercial2, and for the cls_conexion
 * library methods they call. Some tests go over SOAP through Entorno.Soap, so the wire format is
 * checked. Others call the service class or Entorno.Biblioteca directly. Each test empties the
 * tables it uses through Entorno.Vaciar and inserts its own rows, so tests do not depend on each
 * other's data. The areas covered are zipped table downloads, system files and photos, execution
 * mode, sellers and clients, mail written to a pickup folder, catalogues, and the inventory
 * recount assignment.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace LogicaDatos2.Tests
{
    public class ServiciosTests
    {
        /// <summary>
        /// An instance field, so xUnit gives each test a fresh service object.
        /// </summary>
        readonly ws_comercial2.Service1 servicio = new ws_comercial2.Service1();

        // Both services answer SOAP calls as their clients send them.
        [Fact]
        public void ServiciosResponden()
        {
            Assert.Equal("Conectado a Android...", Entorno.Soap("ws_comercial/Service1.asmx", "conectar", ""));
            Assert.Equal("Conectado a Android...", Entorno.Soap("ws_comercial2/Service1.svc", "conectar", ""));
            // GetData takes its argument as a value element in the SOAP body and echoes it back in
            // the reply text.
            Assert.Equal("You entered: 7", Entorno.Soap("ws_comercial2/Service1.svc", "GetData", "<value>7</value>"));
            using (System.Net.WebClient cliente = new System.Net.WebClient())
            {
                Assert.Contains("grabarpedido", cliente.DownloadString("http://127.0.0.1:8080/ws_comercial/Service1.asmx?WSDL"));
                Assert.Contains("grabarpedido", cliente.DownloadString("http://127.0.0.1:8080/ws_comercial2/Service1.svc?wsdl"));
            }
        }

        /// <summary>
        /// Reads only the first entry of the zip, which must be a DataSet XML document carrying its
        /// own schema. ReadSchema keeps the column names and types from that inline schema, and the
        /// first table is returned.
        /// </summary>
        static DataTable Descomprimir(byte[] zip)
        {
            using (ZipInputStream entrada = new ZipInputStream(new MemoryStream(zip)))
            {
                entrada.GetNextEntry();
                DataSet ds = new DataSet();
                ds.ReadXml(entrada, XmlReadMode.ReadSchema);
                return ds.Tables[0];
            }
        }

        // Offline download.
        [Fact]
        public void ArchivoDevuelveLaTablaComprimida()
        {
            Entorno.Vaciar("com_autorizacion_maquina", "com_usuarios");
            Entorno.Ejecutar("INSERT INTO com_autorizacion_maquina (nombremaquina, autorizado) VALUES ('MAQ1', 'S')");
            Entorno.Ejecutar("INSERT INTO com_usuarios (NombreCorto, Nombre) VALUES ('ana', 'Ana'), ('prueba', 'Prueba'), ('luis', 'Luis')");

            foreach (string servicio in new[] { "ws_comercial/Service1.asmx", "ws_comercial2/Service1.svc" })
            {
                // Over SOAP the zip arrives as base64 text, so it is decoded before unzipping.
                // Both services must return the same three users for the authorised machine MAQ1.
                DataTable usuarios = Descomprimir(Convert.FromBase64String(Entorno.Soap(servicio, "archivo", "<sql>SELECT * FROM com_usuarios</sql><tabla>com_usuarios</tabla><maquina>MAQ1</maquina>")));
                Assert.Equal("com_usuarios", usuarios.TableName);
                Assert.Equal(3, usuarios.Rows.Count);
                Assert.Contains("NombreCorto", usuarios.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            }
            // A query on a table that does not exist gives null rather than an empty archive.
            Assert.Null(Entorno.Biblioteca().archivo(Entorno.Raiz(), "SELECT * FROM tbl_que_no_existe", "tbl_que_no_existe", "MAQ1"));
        }

        [Fact]
        public void ArchivoParaMaquinaNoAutorizadaDaUnaFila()
        {
            string raiz = Entorno.Raiz();
            Entorno.Vaciar("com_autorizacion_maquina", "com_usuarios", "tbl_bodegas");
            Entorno.Ejecutar("INSERT INTO com_usuarios (NombreCorto, Nombre) VALUES ('ana', 'Ana'), ('prueba', 'Prueba')");
            Entorno.Ejecutar("INSERT INTO tbl_bodegas (idbodega, nombre) VALUES ('001', 'A'), ('002', 'B')");

            // MAQ2 has no row in com_autorizacion_maquina, and only one of the two bodegas comes
            // back. The lower-case query gives the same result, so the handling does not depend on
            // the SQL's letter case.
            Assert.Single(Descomprimir(Entorno.Biblioteca().archivo(raiz, "SELECT * FROM tbl_bodegas", "tbl_bodegas", "MAQ2")).Rows);
            Assert.Single(Descomprimir(Entorno.Biblioteca().archivo(raiz, "select * from tbl_bodegas", "tbl_bodegas", "MAQ2")).Rows);
            // For an unauthorised machine, the user table is cut down to the single row whose
            // NombreCorto is prueba.
            DataTable usuarios = Descomprimir(Entorno.Biblioteca().archivo(raiz, "SELECT * FROM com_usuarios", "com_usuarios", "MAQ2"));
            Assert.Equal("prueba", usuarios.Rows.Cast<DataRow>().Single()["NombreCorto"]);
        }

        [Fact]
        public void ArchivoDeArticulosEnModoSapTomaElStockDeSap()
        {
            Entorno.ModoSap(true);
            Entorno.Vaciar("com_autorizacion_maquina", "tbl_articulos");
            Entorno.Ejecutar("INSERT INTO com_autorizacion_maquina (nombremaquina, autorizado) VALUES ('MAQ1', 'S')");
            // SV1 has 20 reserved and a minimum of 3, and SV2 has none; both carry a local stock
            // of 99.
            Entorno.Ejecutar("INSERT INTO tbl_articulos (codigo, reservados, valor_POS, min_existencias, stock) VALUES ('SV1', 20, 10, 3, 99), ('SV2', 0, 1, 0, 99)");
            // SV1's SAP stock sits in almacén 0001, while SV2's sits in almacén 0002.
            Entorno.Sap("<Stock><Tienda>7000</Tienda><Almacen>0001</Almacen><ItemId>SV1</ItemId><StockActual>120</StockActual></Stock>" +
                "<Stock><Tienda>7000</Tienda><Almacen>0002</Almacen><ItemId>SV2</ItemId><StockActual>50</StockActual></Stock>");

            DataTable articulos = Descomprimir(Entorno.Biblioteca().archivo(Entorno.Raiz(), "SELECT * FROM tbl_articulos", "tbl_articulos", "MAQ1"));

            // The expected 7 matches neither SV1's local 99 nor its SAP 120, so this pins the
            // derived figure. SV2, whose SAP row is under almacén 0002, comes out 0.
            Assert.Equal("7", articulos.Select("codigo = 'SV1'")[0]["stock"].ToString());
            Assert.Equal("0", articulos.Select("codigo = 'SV2'")[0]["stock"].ToString());
        }

        [Fact]
        public void ArchivosFueraDeSuCarpetaSeRechazan()
        {
            string raiz = Entorno.Raiz();
            cls_conexion conexion = Entorno.Biblioteca();
            // A machine name or table name containing parent-folder steps gives null.
            Assert.Null(conexion.archivo(raiz, "SELECT * FROM com_usuarios", "com_usuarios", "..\\..\\otra"));
            Assert.Null(conexion.archivo(raiz, "SELECT * FROM com_usuarios", "..\\..\\com_usuarios", "MAQ1"));
            // The file exists directly under the root. The sistema folder can reach it only by
            // climbing one level, and the call must still give null.
            File.WriteAllText(raiz + "secreto.txt", "x");
            Assert.Null(conexion.sistema(raiz, "..\\secreto", ".txt"));
        }

        [Fact]
        public void SistemaDevuelveLosArchivosDeLaCarpetaSistema()
        {
            string raiz = Entorno.Raiz();
            Directory.CreateDirectory(raiz + "sistema");
            // Any file left by an earlier run is removed, because the first assertion needs an
            // empty folder.
            foreach (string archivo in Directory.GetFiles(raiz + "sistema"))
                File.Delete(archivo);
            cls_conexion conexion = Entorno.Biblioteca();
            Assert.Null(conexion.archivossistemas(raiz));
            File.WriteAllText(raiz + "sistema/Pedidos.exe", "v2");

            Assert.Equal("v2", System.Text.Encoding.ASCII.GetString(conexion.sistema(raiz, "Pedidos", ".exe")));
            // Each listed entry begins with the file name and its extension, separated by bars.
            Assert.StartsWith("Pedidos.exe|.exe|", conexion.archivossistemas(raiz).Single());
            Assert.Null(conexion.sistema(raiz, "NoExiste", ".exe"));
        }

        [Fact]
        public void ImagenbajarDevuelveLaFotoComoJpeg()
        {
            Entorno.Vaciar("Catalogo.dbo.CAT_FotoArticulo");
            MemoryStream png = new MemoryStream();
            using (Bitmap imagen = new Bitmap(4, 3))
                imagen.Save(png, ImageFormat.Png);
            // A 4×3 PNG is stored as the photo bytes for id 5.
            Entorno.Ejecutar("INSERT INTO Catalogo.dbo.CAT_FotoArticulo (fot_id_foto, fot_medio_foto) VALUES (5, @p0)", png.ToArray());

            byte[] jpeg = Convert.FromBase64String(Entorno.Soap("ws_comercial2/Service1.svc", "imagenbajar", "<idfoto>5</idfoto>"));

            // Although a PNG was stored, the reply must start with the JPEG start-of-image marker,
            // so the image is re-encoded.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg.Take(2));
            Assert.Null(Entorno.Biblioteca().foto("6"));
            // A missing id and an id followed by extra SQL text both give null rather than a
            // photo.
            Assert.Null(Entorno.Biblioteca().foto("5 or 1=1"));
        }

        // Execution mode.
        [Fact]
        public void TipoEjecucionYEsSapLeenLaFilaDelSistema()
        {
            // SAP mode marks the COMERCIALDESCONECTADO row as SAP. The extra row for another
            // system stays LOCAL, so EsSAP reads per system rather than taking the first row.
            Entorno.ModoSap(true);
            Entorno.Ejecutar("INSERT INTO par.tbl_par_EjecucionEasyGestionEmpresarialSAP (eje_sistema, eje_ejecucion) VALUES ('OTRO', 'LOCAL')");

            Assert.Equal("SAP", servicio.TipoEjecucion("COMERCIALDESCONECTADO").Rows[0]["eje_ejecucion"]);
            Assert.True(servicio.EsSAP("COMERCIALDESCONECTADO"));
            Assert.False(servicio.EsSAP("OTRO"));
            // Over SOAP the boolean comes back as the lower-case text false.
            Assert.Equal("false", Entorno.Soap("ws_comercial/Service1.asmx", "EsSAP", "<sistema>OTRO</sistema>"));
        }

        // Sellers and clients.
        [Fact]
        public void DatosDeVendedoresYClientes()
        {
            Entorno.Vaciar("tbl_vendedores", "tbl_ejecutivo_cuenta_clientes", "com_vendedores_bajar", "tbl_clientes");
            // All three sellers share account executive 1. Only V2 has a login mapped in
            // com_vendedores_bajar.
            Entorno.Ejecutar("INSERT INTO tbl_vendedores (codigo_vendedor, nombre_vendedor, email_vendedor, codigo_ejecutivo_cuenta) VALUES ('V1', 'Ana', 'ana@x.ec', 1), ('V2', 'Luis', 'luis@x.ec', 1), ('V3', 'Eva', 'eva@x.ec', 1)");
            Entorno.Ejecutar("INSERT INTO tbl_ejecutivo_cuenta_clientes (id_ejecutivo_cuenta_clientes, descripcion) VALUES (1, 'Ejecutiva')");
            Entorno.Ejecutar("INSERT INTO com_vendedores_bajar (codigo_vendedor, usuario) VALUES ('V2', 'lgomez')");
            Entorno.Ejecutar("INSERT INTO tbl_clientes (numero_idcliente, email) VALUES ('0991', ' cli@x.ec ')");

            // The argument is a comma list with a space and quotes around one code, and both codes
            // must still match. Order is not guaranteed, hence the sort.
            Assert.Equal(new[] { "V1", "V3" }, servicio.DatosVendedor("V1, 'V3'").Rows.Cast<DataRow>().Select(r => r["codigo_vendedor"].ToString()).OrderBy(c => c));
            Assert.Equal("Ejecutiva", servicio.DatosVendedor("V2").Rows[0]["ejecutivocuenta"]);
            Assert.Equal("V2", servicio.CodigoVendedor("Luis").Rows[0]["codigo_vendedor"]);
            // Email is found through the login lgomez, not the seller code.
            Assert.Equal("luis@x.ec", servicio.EmailVendedor("lgomez").Rows[0]["email_vendedor"]);
            // The stored address has spaces on both sides, and they are trimmed on return.
            Assert.Equal("cli@x.ec", servicio.MailCliente("0991"));
        }

        [Fact]
        public void VendedorDesconocidoDaTablaVacia()
        {
            Assert.Empty(servicio.DatosVendedor("NADIE").Rows);
            Assert.Empty(servicio.CodigoVendedor("Nadie").Rows);
            Assert.Empty(servicio.EmailVendedor("nadie").Rows);
        }

        // Notices by mail.
        [Fact]
        public void EnviaremailDejaUnCorreoParaCadaDestinatario()
        {
            Entorno.VaciarCorreo();

            // Two recipients separated by a semicolon must end up in one message, checked below
            // through the single file in the mail folder.
            string respuesta = servicio.enviaremail("jefe@x.ec", "a@x.ec;b@x.ec", "Aviso", "<b>Hola</b>");

            Assert.StartsWith("Se envio Correctamente", respuesta);
            string correo = File.ReadAllText(Entorno.Correos().Single());
            Assert.Contains("jefe@x.ec", correo);
            Assert.Contains("a@x.ec", correo);
            Assert.Contains("b@x.ec", correo);
            Assert.Contains("Subject: Aviso", correo);
        }

        [Fact]
        public void DevolucionesSeAvisanConSusAdjuntos()
        {
            Entorno.VaciarCorreo();

            Assert.StartsWith("Se envio Correctamente", servicio.enviarEmailDevoluciones("jefe@x.ec", "a@x.ec", "Devolucion", "Texto"));
            string respuesta = servicio.enviarEmailDevolucionesFile("jefe@x.ec", "a@x.ec", "Devolucion", "Texto",
                new Dictionary<string, byte[]> { { "guia.txt", System.Text.Encoding.ASCII.GetBytes("GUIA-77") } });

            Assert.StartsWith("Se envio Correctamente", respuesta);
            // Of the messages in the folder, only the one with the attachment name is checked, and
            // it must hold the attachment's content base64-encoded.
            string correo = Entorno.Correos().Select(File.ReadAllText).Single(c => c.Contains("guia.txt"));
            Assert.Contains(Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("GUIA-77")), correo);
        }

        // Catalogues and settings.
        [Fact]
        public void CatalogosYAjustes()
        {
            Entorno.Vaciar("com.tbl_RetencionesComercial", "com.tbl_NomenclaturaComercial", "GE_LicenciasPsicotropicos", "com_bonificaciones");
            Entorno.Ejecutar("INSERT INTO com.tbl_RetencionesComercial (ret_codigo) VALUES ('R1')");
            Entorno.Ejecutar("INSERT INTO com.tbl_NomenclaturaComercial (nom_codigo, nom_estado) VALUES ('N1', 'Activa'), ('N2', 'Inactiva')");
            Entorno.Ejecutar("INSERT INTO GE_LicenciasPsicotropicos (glp_id_cliente, glp_numero_licencia) VALUES ('0991', 'L1'), ('0992', 'L2')");
            Entorno.Ejecutar("INSERT INTO com_bonificaciones (codigo, nivel_bonificacion) VALUES ('B1', 2), ('B1', 1), ('B2', 1), ('B3', 1)");
            DataTable codigos = new DataTable();
            codigos.Columns.Add("codigo");
            codigos.Rows.Add("B1");
            // B'2 contains a quote. It matches no row and must not break the query, so only B1 and
            // B3 come back.
            codigos.Rows.Add("B'2");
            codigos.Rows.Add("B3");

            Assert.Single(servicio.RetencionesComercial().Rows);
            Assert.Equal("N1", servicio.NomenclaturasComercial().Rows.Cast<DataRow>().Single()["nom_codigo"]);
            Assert.Equal("L1", servicio.HistorialLicenciasControlados("0991").Rows.Cast<DataRow>().Single()["glp_numero_licencia"]);
            // B1 has two rows, levels 2 and 1, and B3 has one at level 1, giving three rows
            // ordered 1, 1, 2.
            Assert.Equal(new[] { 1, 1, 2 }, servicio.VerificarBonificacionMatriz(codigos).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["nivel_bonificacion"])));
            // CargarTRM runs whatever SQL it is given. Here it returns both nomenclature rows,
            // including the inactive one that NomenclaturasComercial leaves out.
            Assert.Equal(2, servicio.CargarTRM("SELECT * FROM com.tbl_NomenclaturaComercial").Rows.Count);
            Assert.Equal("1.0.0", servicio.ObtenerVersion());
        }

        // Inventory count (library call).
        static DataTable Articulos(params string[] estados)
        {
            // One row per state is added, coded A0, A1 and so on by position, all in sucursal 01,
            // oficina 01 and bodega 001.
            DataTable articulos = new DataTable();
            foreach (string columna in new[] { "codigo", "reconteo", "sucursal", "oficina", "idbodega" })
                articulos.Columns.Add(columna);
            for (int i = 0; i < estados.Length; i++)
                articulos.Rows.Add("A" + i, estados[i], "01", "01", "001");
            return articulos;
        }

        /// <summary>
        /// The header INV1 starts ABIERTO at count 1, with one CONTADO detail row per article,
        /// coded like the rows from Articulos.
        /// </summary>
        static void Inventario(int articulos)
        {
            Entorno.Vaciar("PV_INVENTARIO_TOTAL", "PV_INVENTARIO_TOTAL_DETALLE", "PV_INVENTARIO_TOTAL_DETALLE_USUARIO");
            Entorno.Ejecutar("INSERT INTO PV_INVENTARIO_TOTAL (cod_inventario, estado, conteo) VALUES ('INV1', 'ABIERTO', 1)");
            for (int i = 0; i < articulos; i++)
                Entorno.Ejecutar("INSERT INTO PV_INVENTARIO_TOTAL_DETALLE (cod_inventario, sucursal, oficina, idbodega, codigo, estado) VALUES ('INV1', '01', '01', '001', @p0, 'CONTADO')", "A" + i);
        }

        static string[] Asignados()
        {
            // Sorting by code makes the array order stable for comparisons. Each entry reads
            // codigo:usuario:conteo.
            return Entorno.Consultar("SELECT codigo, usuario, conteo FROM PV_INVENTARIO_TOTAL_DETALLE_USUARIO ORDER BY codigo").Rows.Cast<DataRow>()
                .Select(r => r[0] + ":" + r[1] + ":" + r[2]).ToArray();
        }

        [Fact]
        public void ReconteoSeRepartePorCuotaDeUsuarios()
        {
            Inventario(5);
            DataTable usuarios = new DataTable();
            usuarios.Columns.Add("usuario");
            usuarios.Columns.Add("cantidad");
            usuarios.Rows.Add("ana", "2");
            usuarios.Rows.Add("luis", "3");

            // The four articles marked RECONTEO are A0, A2, A3 and A4. Ana takes the first two
            // within her quota of 2, and Luis takes the remaining two; his quota of 3 is not
            // filled. Assignments are made at count 3, one above the 2 passed in, while the header
            // moves to RECONTEO at count 2.
            string respuesta = Entorno.Biblioteca().actualizarinventariototal("INV1", Articulos("RECONTEO", "OK", "RECONTEO", "RECONTEO", "RECONTEO"), "RECONTEO", "2", "eva", usuarios);

            Assert.Equal("OK", respuesta);
            Assert.Equal(new[] { "A0:ana:3", "A2:ana:3", "A3:luis:3", "A4:luis:3" }, Asignados());
            Assert.Equal("RECONTEO|2", string.Join("|", Entorno.Consultar("SELECT estado, conteo FROM PV_INVENTARIO_TOTAL").Rows[0].ItemArray));
        }

        [Fact]
        public void PrimerReconteoVuelveALosUsuariosQueContaron()
        {
            Inventario(2);
            // Ana already counted A0 at count 1.
            Entorno.Ejecutar("INSERT INTO PV_INVENTARIO_TOTAL_DETALLE_USUARIO VALUES ('INV1', '01', '01', '001', 'A0', 'ana', 1, 5, now(), now(), 'S')");

            // With count 1 and an empty user table, A0 goes back to Ana at count 2. A1 has no
            // earlier counter, so it falls to eva, the user passed in.
            Assert.Equal("OK", Entorno.Biblioteca().actualizarinventariototal("INV1", Articulos("RECONTEO", "RECONTEO"), "RECONTEO", "1", "eva", new DataTable()));

            Assert.Equal(new[] { "A0:ana:1", "A0:ana:2", "A1:eva:2" }, Asignados());
        }

        [Fact]
        public void InventarioFallidoNoDejaNada()
        {
            Inventario(2);

            // A CERRADO request that still has an article marked RECONTEO must fail with an ERROR
            // prefix.
            string respuesta = Entorno.Biblioteca().actualizarinventariototal("INV1", Articulos("OK", "RECONTEO"), "CERRADO", "2", "eva", new DataTable());

            Assert.StartsWith("ERROR: ", respuesta);
            // No assignments are created, the header keeps ABIERTO at count 1, and every detail
            // row stays CONTADO.
            Assert.Empty(Asignados());
            Assert.Equal("ABIERTO|1", string.Join("|", Entorno.Consultar("SELECT estado, conteo FROM PV_INVENTARIO_TOTAL").Rows[0].ItemArray));
            Assert.Equal(0, Entorno.Consultar("SELECT * FROM PV_INVENTARIO_TOTAL_DETALLE WHERE estado <> 'CONTADO'").Rows.Count);
        }
    }
}
