/*
 * Lookup entity with the integer key ChucVuID and a display name, referenced from
 * LenhDieuXe.ChucVuID.
 */
namespace Quanlixe.Models
{
    public class ChucVu
    {
        public int ChucVuID { get; set; }
        public string TenChucVu { get; set; }
    }
}
