/*
 * Maps the header row of a commercial return in schema com: the identity key
 * dev_numero_devolucion, the client, user, date, amounts, type, cause, state, guide and dev_padre,
 * plus the collection of its lines.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LogicaDatos2.EF
{
    [Table("tbl_DevolucionesComercial_cab", Schema = "com")]
    public partial class tbl_DevolucionesComercial_cab
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int dev_numero_devolucion { get; set; }
        public string dev_usuario { get; set; }
        public string dev_numero_idcliente { get; set; }
        public DateTime? dev_fecha_devolucion { get; set; }
        public decimal? dev_total { get; set; }
        public string dev_serie_devolucion { get; set; }
        public decimal? dev_subtotal { get; set; }
        public decimal? dev_descuento { get; set; }
        public decimal? dev_tarifa_12 { get; set; }
        public decimal? dev_tarifa_0 { get; set; }
        public decimal? dev_iva { get; set; }
        public string dev_tipo { get; set; }
        public string dev_causa { get; set; }
        /// <summary>
        /// AnularDevolucion sets this to Anulado and leaves the lines unchanged.
        /// </summary>
        public string dev_estado { get; set; }
        public string dev_guia { get; set; }
        /// <summary>
        /// Holds the number of the first header saved in the same GuardarDevolucion call, so on
        /// that first header it equals its own key.
        /// </summary>
        public int? dev_padre { get; set; }

        /// <summary>
        /// GuardarDevolucion fills this with the lines of one invoice series, so adding the header
        /// to the context also adds them.
        /// </summary>
        public virtual ICollection<tbl_DevolucionesComercial_det> tbl_DevolucionesComercial_det { get; set; }
    }
}
