/*
 * Builds an untyped data set with one table, DataTable1, whose eight columns ReportePDF fills row
 * by row from its line query.
 */
using System.Data;

namespace LogicaDatos2.Reportes
{
    // The data source of CrystalReport1: the lines of one return.
    public class ReporteDevolucionDataSet : DataSet
    {
        public ReporteDevolucionDataSet()
        {
            DataSetName = "ReporteDevolucionDataSet";
            DataTable detalle = Tables.Add("DataTable1");
            // Columns added by name only default to string type.
            foreach (string columna in new[] { "ded_codigo_producto", "descripcion", "ded_entero", "ded_unidad", "ded_lote", "ded_serie_factura", "ded_fecha_expiracion", "barra" })
                detalle.Columns.Add(columna);
        }
    }
}
