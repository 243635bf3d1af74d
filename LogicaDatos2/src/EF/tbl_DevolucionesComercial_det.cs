/*
 * Maps one line of a return in schema com, with its own identity key ded_id and the header key
 * dev_numero_devolucion that links it to tbl_DevolucionesComercial_cab.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LogicaDatos2.EF
{
    [Table("tbl_DevolucionesComercial_det", Schema = "com")]
    public partial class tbl_DevolucionesComercial_det
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ded_id { get; set; }
        public int dev_numero_devolucion { get; set; }
        public int ded_numero_detalle { get; set; }
        public string ded_codigo_producto { get; set; }
        public string ded_serie_factura { get; set; }
        public string ded_lote { get; set; }
        /// <summary>
        /// GuardarDevolucion stores a fixed early date here when the input row gives no expiry.
        /// </summary>
        public DateTime? ded_fecha_expiracion { get; set; }
        public int? ded_entero { get; set; }
        public int? ded_unidad { get; set; }
        public decimal? ded_precio_venta { get; set; }
        public decimal? ded_descuento { get; set; }
        public decimal? ded_total { get; set; }
        public string ded_estado { get; set; }
        public string ded_valido { get; set; }
        public DateTime? ded_fecha_registro { get; set; }

        public virtual tbl_DevolucionesComercial_cab tbl_DevolucionesComercial_cab { get; set; }
    }
}
