using CrystalDecisions.CrystalReports.Engine;

namespace LogicaDatos2.Reportes
{
    // The report class over the return receipt's layout (CrystalReport1.rpt, not written here).
    public class CrystalReport1 : ReportDocument
    {
    }
}
