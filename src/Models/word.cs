/*
 * Flat data object with no mapping in quanlixeEntities. It repeats LenhDieuXe's columns but holds
 * the driver, user and ChucVu as plain strings, and adds the rate DinhMuc100km, so a single object
 * carries everything without navigation.
 */
using System;

namespace Quanlixe.Models
{
    /// <summary>
    /// Dữ liệu gửi lên để điền các mẫu Word, và một dòng thống kê nhiên liệu.
    /// </summary>
    public class word
    {
        public int ID { get; set; }
        public string Xe { get; set; }
        public string HoTenLaiXe { get; set; }
        public string HoTenNguoiDungXe { get; set; }
        public string ChucVu { get; set; }
        public string DonViCongTac { get; set; }
        public string DiaDiemCongTac { get; set; }
        public string NoiDungCongViec { get; set; }
        public string CanBoDiCung { get; set; }
        public DateTime? NgayDi { get; set; }
        public DateTime? NgayVe { get; set; }
        public double? TongSoKMDaDi { get; set; }
        public double? NhienLieuDaCap { get; set; }
        public string LoaiNhienLieu { get; set; }
        public double? DinhMuc100km { get; set; }
        public string BienKiemSoatID { get; set; }
        public string TenBienKiemSoat { get; set; }
        public double? TongSoKMThucTe { get; set; }
        public double? NhienLieuSuDungThucTe { get; set; }
        /// <summary>
        /// TongKM and TongNhienLieu are non-nullable, unlike the other numbers here. A total that
        /// is never assigned therefore reads as 0 rather than null.
        /// </summary>
        public double TongKM { get; set; }
        public double TongNhienLieu { get; set; }
        public bool? Status { get; set; }
    }
}
