// Stand-in for the CrystalDecisions report engine (a renderer: not rebuilt here). It keeps the
// data source and the parameter values, and ExportToDisk writes a small valid PDF that lists
// the parameter values and the rows of the data source's tables.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace CrystalDecisions.Shared
{
    public enum ExportFormatType
    {
        PortableDocFormat = 5
    }
}

namespace CrystalDecisions.CrystalReports.Engine
{
    using CrystalDecisions.Shared;

    public class ReportDocument : IDisposable
    {
        private DataSet datos = new DataSet();
        private readonly List<KeyValuePair<string, object>> parametros = new List<KeyValuePair<string, object>>();

        public void SetDataSource(DataSet dataSet)
        {
            datos = dataSet;
        }

        /// <summary>
        /// The body is empty here, so the logon details are dropped, whereas Crystal Reports
        /// applies them to the report's database connections.
        /// </summary>
        public void SetDatabaseLogon(string usuario, string clave, string servidor, string baseDatos)
        {
        }

        public void SetParameterValue(string nombre, object valor)
        {
            parametros.Add(new KeyValuePair<string, object>(nombre, valor));
        }

        /// <summary>
        /// Ignores formato and writes a one-page text PDF of the parameter values and data rows,
        /// whereas Crystal Reports renders the report's designed layout in the requested format.
        /// </summary>
        public void ExportToDisk(ExportFormatType formato, string ruta)
        {
            List<string> lineas = parametros.Select(p => p.Key + ": " + p.Value).ToList();
            foreach (DataTable tabla in datos.Tables)
                foreach (DataRow fila in tabla.Rows)
                    lineas.Add(string.Join(" | ", fila.ItemArray));
            Encoding codificacion = Encoding.GetEncoding(1252);
            StringBuilder contenido = new StringBuilder("BT /F1 9 Tf 40 800 Td 12 TL\n");
            foreach (string linea in lineas)
                contenido.Append("(" + linea.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj T*\n");
            contenido.Append("ET");
            string[] objetos =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                "<< /Length " + codificacion.GetByteCount(contenido.ToString()) + " >>\nstream\n" + contenido + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
            };
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> posiciones = new List<int>();
            for (int i = 0; i < objetos.Length; i++)
            {
                posiciones.Add(codificacion.GetByteCount(pdf.ToString()));
                pdf.Append((i + 1) + " 0 obj\n" + objetos[i] + "\nendobj\n");
            }
            int xref = codificacion.GetByteCount(pdf.ToString());
            pdf.Append("xref\n0 " + (objetos.Length + 1) + "\n0000000000 65535 f \n");
            foreach (int posicion in posiciones)
                pdf.Append(posicion.ToString("D10") + " 00000 n \n");
            pdf.Append("trailer\n<< /Size " + (objetos.Length + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            File.WriteAllBytes(ruta, codificacion.GetBytes(pdf.ToString()));
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }
}
