/*
 * Lookup entity with the key LaiXeID and a display name, referenced from LenhDieuXe.LaiXeID.
 */
namespace Quanlixe.Models
{
    public class LaiXe
    {
        public int LaiXeID { get; set; }
        public string HoTenLaiXe { get; set; }
    }
}
