using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace Quanlixe.Models
{
    /// <summary>
    /// Ngữ cảnh cơ sở dữ liệu; bảng mang đúng tên lớp (xem App_Data/quanlixe.sql).
    /// </summary>
    public class quanlixeEntities : DbContext
    {
        public quanlixeEntities() : base("name=quanlixeEntities") { }

        public DbSet<LenhDieuXe> LenhDieuXes { get; set; }
        public DbSet<ChucVu> ChucVus { get; set; }
        public DbSet<Xe> Xes { get; set; }
        public DbSet<LaiXe> LaiXes { get; set; }
        public DbSet<NguoiDungXe> NguoiDungXes { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
        }
    }
}
