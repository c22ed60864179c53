/*
 * Checks the write actions of LenhDieuXesController: Create computes fuel and takes the fuel type
 * from the vehicle, and Create refuses bad dates, duplicate ids and unknown plates. Edit computes
 * actual fuel use once the trip has ended, and DeleteConfirmed removes exactly one order.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using Quanlixe.Models;
using Xunit;

namespace Quanlixe.Tests
{
    public class LenhTests : CoSoDuLieu
    {
        private static LenhDieuXe Moi(int id, string xe, DateTime? ngayDi, DateTime? ngayVe)
        {
            // NhienLieuDaCap is left unset and LoaiNhienLieu is A92, so any other value read back
            // was computed or replaced by the controller.
            return new LenhDieuXe { ID = id, BienKiemSoatID = xe, LaiXeID = 1, HoTenNguoiDungXeID = 1, ChucVuID = 1, NgayDi = ngayDi, NgayVe = ngayVe, TongSoKMDaDi = 300, LoaiNhienLieu = "A92" };
        }

        [Fact]
        public void TaoLenhTinhNhienLieuTheoXe()
        {
            var result = (RedirectToRouteResult)Controller().Create(Moi(50, "77A-001.23", homNay, homNay.AddDays(1)));
            Assert.Equal("Index", result.RouteValues["action"]);
            var lenh = Doc(50);
            // 300 km gives 24 units, so the seeded rate for 77A-001.23 must be 8 per 100 km. The
            // posted A92 is replaced by that plate's A95.
            Assert.Equal(24, lenh.NhienLieuDaCap);
            Assert.Equal("A95", lenh.LoaiNhienLieu);
            Assert.False(lenh.Status);
        }

        [Fact]
        public void TaoLenhSaiTraLaiBieuMauKhongLuu()
        {
            Them(Lenh(1, "77A-001.23", homNay, homNay, false));
            // The four rejected forms are: a missing NgayDi, NgayDi after NgayVe, the existing id
            // 1, and a plate not in Xe. Each returns the form without saving anything.
            Assert.IsType<ViewResult>(Controller().Create(Moi(50, "77A-001.23", null, homNay)));
            Assert.IsType<ViewResult>(Controller().Create(Moi(51, "77A-001.23", homNay.AddDays(1), homNay)));
            Assert.IsType<ViewResult>(Controller().Create(Moi(1, "77A-045.67", homNay, homNay)));
            Assert.IsType<ViewResult>(Controller().Create(Moi(52, "KHONG-CO", homNay, homNay)));
            using (var db = new quanlixeEntities())
            {
                Assert.Equal(new[] { 1 }, db.LenhDieuXes.Select(l => l.ID).ToArray());
                // The failed Create with id 1 must also leave the existing order's plate
                // unchanged.
                Assert.Equal("77A-001.23", db.LenhDieuXes.Find(1).BienKiemSoatID);
            }
        }

        [Fact]
        public void SuaChuyenDaXongTinhNhienLieuThucTe()
        {
            Them(Lenh(1, "77A-045.67", homNay.AddDays(-2), homNay.AddDays(3), false));
            var sua = Moi(1, "77A-001.23", homNay.AddDays(-2), homNay);
            sua.TongSoKMThucTe = 256;
            var result = (RedirectToRouteResult)Controller().Edit(sua);
            Assert.Equal("Details", result.RouteValues["action"]);
            Assert.Equal(1, result.RouteValues["id"]);
            var lenh = Doc(1);
            // Unlike the Index rewrite, Edit marks the trip done when NgayVe is today.
            Assert.True(lenh.Status);
            Assert.Equal(24, lenh.NhienLieuDaCap);
            // 256 actual km at 8 per 100 gives 20.48, stored as 20.5, so the value is rounded to
            // one decimal. The remainder is 24 - 20.5 = 3.5.
            Assert.Equal(20.5, lenh.NhienLieuSuDungThucTe);
            Assert.Equal(3.5, lenh.NhienLieuConLai);
        }

        [Fact]
        public void SuaChuyenChuaXongKhongNhanKmThucTe()
        {
            Them(Lenh(1, "77A-001.23", homNay, homNay, true));
            var sua = Moi(1, "77A-001.23", homNay, homNay.AddDays(1));
            sua.TongSoKMThucTe = 256;
            Controller().Edit(sua);
            var lenh = Doc(1);
            Assert.False(lenh.Status);
            // The trip ends tomorrow, so the posted 256 km is dropped and stays null, while the
            // new NgayVe is still saved.
            Assert.Null(lenh.TongSoKMThucTe);
            Assert.Equal(homNay.AddDays(1), lenh.NgayVe);
        }

        [Fact]
        public void XoaLenh()
        {
            Them(Lenh(1, "77A-001.23", homNay, homNay, false), Lenh(2, "77A-001.23", homNay, homNay, false));
            Assert.Equal("Index", ((RedirectToRouteResult)Controller().DeleteConfirmed(1)).RouteValues["action"]);
            // Only the confirmed id is removed; order 2 remains.
            Assert.Null(Doc(1));
            Assert.NotNull(Doc(2));
        }
    }
}
