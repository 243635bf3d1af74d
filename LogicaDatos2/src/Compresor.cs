/*
 * Packs and unpacks ZIP archives on disk with SharpZipLib and reports most failures through
 * MensajeLog instead of throwing. Comprimir zips the XML files of one folder, and ComprimirTodos
 * zips a Versiones subfolder into TMP and then empties it through EliminarArchivosRecursivo.
 * DescomprimirPV and Descomprimir extract an archive into a folder. Every method that returns bool
 * uses false for failure, and paths are joined by plain string concatenation, so the folder
 * arguments must end with a backslash.
 */
using ICSharpCode.SharpZipLib.Zip;
using Registro_EventLog;
using System;
using System.IO;

namespace LogicaDatos2
{
    public class Compresor
    {
        /// <summary>
        /// Returns false without creating anything when Direccion holds no XML files. Otherwise it
        /// writes Direccion + archivo + ".ZIP" with one entry per file.
        /// </summary>
        public static bool Comprimir(string Direccion, string archivo)
        {
            string[] filenames = Directory.GetFiles(Direccion, "*.XML");

            if (filenames.Length > 0)
            {
                using (ZipOutputStream OutputStream = new ZipOutputStream(File.Create(Direccion + archivo + ".ZIP")))
                {
                    // Define the Compression level: 0-9, whereas 0 is faster but less 
                    //compressed and 9 is slower but better compressed
                    OutputStream.SetLevel(9);

                    byte[] buffer = new byte[4096];

                    try
                    {
                        foreach (string file in filenames)
                        {
                            // Keeps the text after the last backslash and re-adds ".XML", so
                            // "C:\Datos\venta.xml" becomes the entry "venta.XML", read back from
                            // Direccion + "venta.XML".
                            string[] arch = file.Split('\\');
                            string archivoCargar = arch[arch.Length - 1];
                            archivoCargar = Path.GetFileNameWithoutExtension(archivoCargar);
                            ZipEntry entry = new ZipEntry(Path.GetFileName(Direccion + archivoCargar + ".XML"));
                            entry.DateTime = DateTime.Now;
                            OutputStream.PutNextEntry(entry);

                            using (FileStream fs = File.OpenRead(Direccion + archivoCargar + ".XML"))
                            {
                                try
                                {
                                    int sourceBytes;
                                    // The final pass reads 0 bytes, writes nothing and ends the
                                    // loop.
                                    do
                                    {
                                        sourceBytes = fs.Read(buffer, 0, buffer.Length);
                                        OutputStream.Write(buffer, 0, sourceBytes);
                                    } while (sourceBytes > 0);
                                    fs.Close();
                                }
                                catch
                                {
                                    fs.Close();
                                    throw;
                                }
                            }
                        }
                        // Finish/Close arch
                        OutputStream.Finish();
                        // If a file fails, the catch below closes the archive and returns false,
                        // so a partial ZIP holding the entries written so far stays on disk.
                        OutputStream.Close();
                    }
                    catch
                    {
                        // Finish/Close arch
                        OutputStream.Finish();
                        OutputStream.Close();
                        return false;
                    }
                    return true;
                }
            }
            else
                return false;
        }
        /// <summary>
        /// Produces an empty Versiones folder once its contents are archived. Missing folders or
        /// other exceptions are logged and give false.
        /// </summary>
        public static bool ComprimirTodos(string Direccion, string Contrasena)
        {
            try
            {
                string FileToCompress = Direccion + "Versiones\\";
                // The archive name is the second-to-last backslash segment of Direccion.
                // "C:\Tienda\Caja1\" splits into "C:", "Tienda", "Caja1" and "", giving
                // "C:\Tienda\Caja1\TMP\Caja1.ZIP".
                string Archive = Direccion + "TMP\\" + Direccion.Split('\\')[Direccion.Split('\\').Length - 2] + ".ZIP";
                if (!Directory.Exists(Direccion + "TMP\\"))
                    Directory.CreateDirectory(Direccion + "TMP\\");

                MensajeLog.Mensaje("COMUNICACIONES", "fZip.CreateZip(" + Archive + ", " + FileToCompress + ")", MensajeLog.EventLogEntryType.Information);
                // Only top-level files are counted. A Versiones folder holding only subfolders
                // returns true without being zipped or cleared.
                if (Directory.GetFiles(FileToCompress).Length > 0)
                {
                    ICSharpCode.SharpZipLib.Zip.FastZip fZip = new ICSharpCode.SharpZipLib.Zip.FastZip();
                    // The true argument makes the archive include subfolders.
                    fZip.CreateZip(Archive, FileToCompress, true, "");
                    // This deletes the loose files first, clearing read-only flags on the way, so
                    // the recursive Delete below meets fewer read-only files. Create then restores
                    // the folder empty.
                    EliminarArchivosRecursivo(Direccion + "Versiones\\");
                    DirectoryInfo dr = new DirectoryInfo(Direccion + "Versiones\\");
                    MensajeLog.Mensaje("COMUNICACIONES", dr.FullName, MensajeLog.EventLogEntryType.Information);
                    dr.Delete(true);
                    dr.Create();
                    return true;
                }
                else
                    return true;
            }
            catch (Exception ex)
            {
                MensajeLog.Mensaje("COMUNICACIONES", ex.Message, MensajeLog.EventLogEntryType.Information);
                return false;
            }
        }
        //Eliminar Archivos y Directorios recursivamente
        public static void EliminarArchivosRecursivo(string DirCarpeta)
        {
            try
            {
                FileInfo fInfo = null;
                string[] DirectoriosCarpeta = Directory.GetFiles(DirCarpeta);

                string[] SubDirectorios = Directory.GetDirectories(DirCarpeta);
                if (SubDirectorios.Length > 0)
                {
                    foreach (string Directorio in SubDirectorios)
                    {
                        EliminarArchivosRecursivo(Directorio);
                    }
                    try
                    {
                        // The catch sits outside the loop, so the first file that fails stops
                        // deletion for the rest of that folder. The error is ignored.
                        foreach (string Archivos in DirectoriosCarpeta)
                        {
                            fInfo = new FileInfo(Archivos);
                            fInfo.IsReadOnly = false;
                            if (!fInfo.Extension.ToUpper().Equals(".ZIP"))
                                fInfo.Delete();
                        }
                    }
                    catch
                    { }
                }
                else
                {
                    try
                    {
                        foreach (string Archivos in DirectoriosCarpeta)
                        {
                            fInfo = new FileInfo(Archivos);
                            fInfo.IsReadOnly = false;
                            if (!fInfo.Extension.ToUpper().Equals(".ZIP"))
                                fInfo.Delete();
                        }
                    }
                    catch
                    { }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Creates the target folder if needed and lets FastZip extract the whole archive.
        /// Exceptions are logged and give false.
        /// </summary>
        public static bool DescomprimirPV(string zip, string Direccion, string Contrasena)
        {
            try
            {
                if (!Directory.Exists(Direccion))
                    Directory.CreateDirectory(Direccion);
                FastZip fZip = new FastZip();
                fZip.ExtractZip(zip, Direccion, "");
                return true;
            }
            catch (Exception ex)
            {
                MensajeLog.Mensaje("COMUNICACIONES", ex.Message, MensajeLog.EventLogEntryType.Information);
                return false;
            }
        }
        /// <summary>
        /// Streams each entry to Direccion + entry name and returns false on the first entry that
        /// cannot be placed or created. Entries already written stay on disk.
        /// </summary>
        public static bool Descomprimir(string Direccion, string zip, string Contrasena)
        {
            ZipInputStream s = new ZipInputStream(File.OpenRead(zip));
            ZipEntry theEntry;
            FileStream streamWriter = null;
            try
            {
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    // Each entry is written inside Direccion, in its own subfolder.
                    string destino = Direccion + theEntry.Name;
                    // The check runs before any folder or file is created for this entry. If it
                    // fails, the archive is closed and extraction stops.
                    if (!cls_conexion.DentroDeCarpeta(Direccion, destino))
                    {
                        s.Close();
                        return false;
                    }
                    // Creating the parent folder first lets nested entries such as "a\b.xml" be
                    // written even when the archive has no separate directory entry.
                    Directory.CreateDirectory(Path.GetDirectoryName(destino));
                    // Directory entries need only the folder made above.
                    if (theEntry.IsDirectory)
                        continue;
                    try
                    {
                        streamWriter = File.Create(destino);
                    }
                    catch
                    {
                        s.Close();
                        return false;
                    }
                    int size = 4096;

                    byte[] data = new byte[size];

                    while (true)
                    {
                        // Read returns 0 at the end of the current entry, which ends this copy
                        // loop.
                        size = s.Read(data, 0, data.Length);
                        if (size > 0)
                        {
                            streamWriter.Write(data, 0, size);
                        }
                        else
                        {
                            break;
                        }
                    }
                    streamWriter.Close();
                }
                s.Close();

                return true;
            }
            catch (Exception ex)
            {
                // streamWriter may still point to an entry that was already closed. Closing it
                // again does nothing, and the zip stream is then closed before the message is
                // logged.
                if (streamWriter != null)
                    streamWriter.Close();
                File.OpenRead(zip).Close();
                s.CloseEntry();
                s.Close();
                MensajeLog.Mensaje("Generar", ex.Message + "Desc. Archivo" + zip, MensajeLog.EventLogEntryType.Information);
                return false;
            }
        }
    }
}
