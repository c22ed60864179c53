/*
 * Entity for one stored order row, with EF navigation properties to its four lookup entities.
 * Because ID is not store-generated, the caller must supply it, and the tests show that Create
 * refuses an ID that already exists. Every foreign key is nullable, so an order can be saved
 * without any given lookup. The navigation properties are virtual, which lets EF use lazy-loading
 * proxies for them.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Quanlixe.Models
{
    public class LenhDieuXe
    {
        // Số lệnh do người dùng nhập
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int ID { get; set; }
        public int? LaiXeID { get; set; }
        public string BienKiemSoatID { get; set; }
        public int? HoTenNguoiDungXeID { get; set; }
        public int? ChucVuID { get; set; }
        public string DiaDiemCongTac { get; set; }
        public string NoiDungCongViec { get; set; }
        public string CanBoDiCung { get; set; }
        public DateTime? NgayDi { get; set; }
        public DateTime? NgayVe { get; set; }
        public double? TongSoKMDaDi { get; set; }
        public double? NhienLieuDaCap { get; set; }
        public string LoaiNhienLieu { get; set; }
        public double? TongSoKMThucTe { get; set; }
        public double? NhienLieuSuDungThucTe { get; set; }
        public double? NhienLieuConLai { get; set; }
        /// <summary>
        /// Judging by the tests, the controller sets this from NgayVe: it is true once the return
        /// date is before today.
        /// </summary>
        public bool? Status { get; set; }

        public virtual ChucVu ChucVu { get; set; }
        public virtual Xe Xe { get; set; }
        public virtual LaiXe LaiXe { get; set; }
        public virtual NguoiDungXe NguoiDungXe { get; set; }
    }
}
