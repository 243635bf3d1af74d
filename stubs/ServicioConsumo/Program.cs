// Stand-in for the SAP integration service ServicioConsumo (the real one can't be had here):
// self-hosts ServicioConsumoSoap over basicHttpBinding, wire-compatible with
// ServicioConsumoSoapClient. Usage: mono ServicioConsumo.exe <datafile> [url]
// (default url http://127.0.0.1:8091/ServicioConsumo.asmx). The data file is a DataSet XML
// file, re-read on every call; a missing table or column means no rows / empty value:
//   <Datos>
//     <Stock><Tienda>7000</Tienda><Almacen>0001</Almacen><ItemId>A1</ItemId><StockActual>55</StockActual></Stock>
//     <Cupo><Cliente>C1</Cliente><SaldoCupo>1000.50</SaldoCupo></Cupo>
//     <Partidas><Sociedad>1000</Sociedad><Cliente>C1</Cliente><NDocumento>90001</NDocumento><NumeroDocumento>001-001-1</NumeroDocumento>
//       <ClaseDocumento>RV</ClaseDocumento><ClavedeContabilizacion>01</ClavedeContabilizacion><ClavedeRef3/><Asignacion/><ReferenciaFactura/>
//       <DocumentoCompensacion/><FechaDocumento>2024-01-15</FechaDocumento><FechadeVencimiento>2024-02-15</FechadeVencimiento><ImporteML>150.00</ImporteML></Partidas>
//   </Datos>
// Numbers use '.' as decimal point, dates are yyyy-MM-dd. Unknown client: CupoCliente answers
// without Datos; unknown article/client: empty result lists.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using LogicaDatos2.ServicioConectadoSAP;

namespace ServicioConsumoStub
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single, IncludeExceptionDetailInFaults = true)]
    public class ServicioConsumo : ServicioConsumoSoap
    {
        readonly string archivo;
        public ServicioConsumo(string archivo) { this.archivo = archivo; }

        IEnumerable<DataRow> Filas(string tabla)
        {
            var ds = new DataSet();
            ds.ReadXml(archivo);
            return ds.Tables.Contains(tabla) ? ds.Tables[tabla].Rows.Cast<DataRow>().ToList() : new List<DataRow>();
        }

        static string S(DataRow r, string c) =>
            r.Table.Columns.Contains(c) && !r.IsNull(c) ? r[c].ToString().Trim() : "";
        static decimal D(DataRow r, string c) =>
            S(r, c) == "" ? 0m : decimal.Parse(S(r, c), NumberStyles.Number, CultureInfo.InvariantCulture);
        static DateTime F(DataRow r, string c) =>
            S(r, c) == "" ? DateTime.MinValue : DateTime.Parse(S(r, c), CultureInfo.InvariantCulture, DateTimeStyles.None);

        public I42Respuesta StockInventarioOnLine(I42Datos datos)
        {
            var filas = Filas("Stock");
            var res = new List<InventarioAlmacen>();
            foreach (var t in datos?.Tiendas ?? new ArrayOfString())
                foreach (var a in datos.Articulos ?? new ArrayOfString())
                    res.AddRange(filas.Where(r => S(r, "Tienda") == t && S(r, "ItemId") == a).Select(r =>
                        new InventarioAlmacen { ItemId = S(r, "ItemId"), Almacen = S(r, "Almacen"), StockActual = D(r, "StockActual") }));
            return new I42Respuesta { InventarioAlmacenResultado = res };
        }

        public I21Respuesta CupoCliente(I21Datos datos)
        {
            var fila = Filas("Cupo").FirstOrDefault(r => S(r, "Cliente") == datos?.InterlocutorComercial);
            return new I21Respuesta { Datos = fila == null ? null : new I21Resultado { SaldoCupo = D(fila, "SaldoCupo") } };
        }

        public I110Respuesta GetConsfactnotcrednotdeb(I110Datos datos)
        {
            var filas = Filas("Partidas");
            var res = new List<PartAbiertasClientesResultado>();
            foreach (var p in datos?.PartAbiertasClientes ?? new List<PartAbiertasClientes>())
                res.AddRange(filas.Where(r => S(r, "Cliente") == p.Cliente && S(r, "Sociedad") == p.Sociedad).Select(r => new PartAbiertasClientesResultado
                {
                    NDocumento = S(r, "NDocumento"), NumeroDocumento = S(r, "NumeroDocumento"), ClaseDocumento = S(r, "ClaseDocumento"),
                    ClavedeContabilizacion = S(r, "ClavedeContabilizacion"), ClavedeRef3 = S(r, "ClavedeRef3"), Asignacion = S(r, "Asignacion"),
                    ReferenciaFactura = S(r, "ReferenciaFactura"), DocumentoCompensacion = S(r, "DocumentoCompensacion"),
                    FechaDocumento = F(r, "FechaDocumento"), FechadeVencimiento = F(r, "FechadeVencimiento"), ImporteML = D(r, "ImporteML")
                }));
            return new I110Respuesta { PartAbiertasClientesResult = res };
        }
    }

    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1) { Console.Error.WriteLine("usage: ServicioConsumo.exe <datafile> [url]"); return 2; }
            string url = args.Length > 1 ? args[1] : "http://127.0.0.1:8091/ServicioConsumo.asmx";
            var host = new ServiceHost(new ServicioConsumo(System.IO.Path.GetFullPath(args[0])));
            host.AddServiceEndpoint(typeof(ServicioConsumoSoap), new BasicHttpBinding(), new Uri(url));
            host.Open();
            Console.WriteLine("ServicioConsumo stand-in listening on " + url);
            var fin = new System.Threading.ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; fin.Set(); };
            fin.WaitOne();
            host.Close();
            return 0;
        }
    }
}
