/*
 * Lookup entity keyed by HoTenNguoiDungXeID. It needs [Key] because that name does not follow EF's
 * Id convention.
 */
using System.ComponentModel.DataAnnotations;

namespace Quanlixe.Models
{
    public class NguoiDungXe
    {
        [Key]
        public int HoTenNguoiDungXeID { get; set; }
        public string HoTenNguoiDungXe { get; set; }
        public string DonViCongTac { get; set; }
    }
}
