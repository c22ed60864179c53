/*
 * Lookup entity keyed by the string BienKiemSoatID through [Key], since that name does not follow
 * EF's key convention. The tests show that Create copies its LoaiNhienLieu onto new orders.
 */
using System.ComponentModel.DataAnnotations;

namespace Quanlixe.Models
{
    public class Xe
    {
        [Key]
        public string BienKiemSoatID { get; set; }
        public string TenBienKiemSoat { get; set; }
        public string LoaiNhienLieu { get; set; }
        public double? DinhMuc100km { get; set; }
    }
}
