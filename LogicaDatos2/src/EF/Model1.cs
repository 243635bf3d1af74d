/*
 * Entity Framework context for the returns tables, using the connection string named Model1 and
 * mapping every decimal property to precision 18, scale 4.
 */
using System.Data.Entity;

namespace LogicaDatos2.EF
{
    public partial class Model1 : DbContext
    {
        static Model1()
        {
            // Passing null turns off database initialization, so the tables must already exist.
            Database.SetInitializer<Model1>(null);
        }

        public Model1()
            : base("name=Model1")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Properties<decimal>().Configure(propiedad => propiedad.HasPrecision(18, 4));
        }

        public virtual DbSet<tbl_DevolucionesComercial_cab> tbl_DevolucionesComercial_cab { get; set; }
        public virtual DbSet<tbl_DevolucionesComercial_det> tbl_DevolucionesComercial_det { get; set; }
    }
}
