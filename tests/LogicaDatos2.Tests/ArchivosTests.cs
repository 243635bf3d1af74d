/*
 * Exercises the Compresor archive calls against real folders: each test writes files into a new
 * temporary folder, calls a library method, then checks which files exist and what they contain.
 * Paths are joined with backslashes, and every folder ends with one, so file names are appended
 * directly.
 */
using System.IO;
using LogicaDatos2;
using Xunit;

namespace LogicaDatos2.Tests
{
    // Archives (library calls).
    public class ArchivosTests
    {
        /// <summary>
        /// Each call gives a distinct empty folder, because the random file name (dot removed) is
        /// appended to the role name.
        /// </summary>
        static string Carpeta(string nombre)
        {
            string carpeta = Path.GetTempPath().TrimEnd('/', '\\') + "\\compresor_" + nombre + "_" + Path.GetRandomFileName().Replace(".", "") + "\\";
            Directory.CreateDirectory(carpeta);
            return carpeta;
        }

        [Fact]
        public void ComprimirYDescomprimirDanLosMismosArchivos()
        {
            string origen = Carpeta("origen");
            File.WriteAllText(origen + "tbl_a.XML", "<a>1</a>");
            File.WriteAllText(origen + "tbl_b.XML", "<b>2</b>");
            // The name with an extra dot checks that only the final extension decides what is
            // packed and restored.
            File.WriteAllText(origen + "tbl_c.v2.XML", "<c>3</c>");

            Assert.True(Compresor.Comprimir(origen, "paquete"));

            string destino = Carpeta("destino");
            Assert.True(Compresor.Descomprimir(destino, origen + "paquete.ZIP", ""));
            Assert.Equal("<a>1</a>", File.ReadAllText(destino + "tbl_a.XML"));
            Assert.Equal("<b>2</b>", File.ReadAllText(destino + "tbl_b.XML"));
            Assert.Equal("<c>3</c>", File.ReadAllText(destino + "tbl_c.v2.XML"));
            string destinoPV = Carpeta("destinoPV");
            // DescomprimirPV takes the archive first and the target folder second, the reverse of
            // Descomprimir.
            Assert.True(Compresor.DescomprimirPV(origen + "paquete.ZIP", destinoPV, ""));
            Assert.Equal("<b>2</b>", File.ReadAllText(destinoPV + "tbl_b.XML"));
        }

        [Fact]
        public void ComprimirSinXmlNoCreaArchivo()
        {
            string origen = Carpeta("vacio");
            // With no XML files present, Comprimir must return false and must not leave an empty
            // archive behind.
            Assert.False(Compresor.Comprimir(origen, "paquete"));
            Assert.False(File.Exists(origen + "paquete.ZIP"));
        }

        [Fact]
        public void ComprimirTodosEmpaquetaVersionesYLasVacia()
        {
            string raiz = Carpeta("todos");
            Directory.CreateDirectory(raiz + "Versiones\\sub");
            File.WriteAllText(raiz + "Versiones\\app.exe", "v2");
            File.WriteAllText(raiz + "Versiones\\sub\\lib.dll", "lib");

            Assert.True(Compresor.ComprimirTodos(raiz, ""));

            // Because raiz ends with a backslash, the split's last element is empty, so the
            // second-to-last is the folder name; for ...\compresor_todos_ab12\ it gives
            // compresor_todos_ab12, the archive's expected name under TMP.
            string nombre = raiz.Split('\\')[raiz.Split('\\').Length - 2];
            string zip = raiz + "TMP\\" + nombre + ".ZIP";
            Assert.True(File.Exists(zip));
            // ComprimirTodos must empty Versiones entirely, subfolder included, after packing it.
            Assert.Empty(Directory.GetFileSystemEntries(raiz + "Versiones\\"));
            string destino = Carpeta("todos_destino");
            Assert.True(Compresor.DescomprimirPV(zip, destino, ""));
            Assert.Equal("lib", File.ReadAllText(destino + "sub\\lib.dll"));
            string destinoSub = Carpeta("todos_sub");
            Assert.True(Compresor.Descomprimir(destinoSub, zip, ""));
            Assert.Equal("lib", File.ReadAllText(destinoSub + "sub\\lib.dll"));
        }

        [Fact]
        public void EliminarArchivosRecursivoGuardaLosZip()
        {
            string raiz = Carpeta("eliminar");
            Directory.CreateDirectory(raiz + "sub");
            File.WriteAllText(raiz + "a.XML", "x");
            File.WriteAllText(raiz + "a.ZIP", "z");
            File.WriteAllText(raiz + "sub\\b.txt", "y");
            File.WriteAllText(raiz + "sub\\b.zip", "z");

            Compresor.EliminarArchivosRecursivo(raiz);

            // Non-ZIP files must go at every depth, while .ZIP and .zip files stay, so the
            // extension check ignores case.
            Assert.False(File.Exists(raiz + "a.XML"));
            Assert.False(File.Exists(raiz + "sub\\b.txt"));
            Assert.True(File.Exists(raiz + "a.ZIP"));
            Assert.True(File.Exists(raiz + "sub\\b.zip"));
        }
    }
}
