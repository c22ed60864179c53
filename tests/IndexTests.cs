/*
 * Checks LenhDieuXesController's read side against a seeded database: the class-level
 * authorization, Index filtering by month and year, searching by user, paging, the 400 and 404
 * responses of Details and Edit, and the Status rewrite that Index and Details apply to stored
 * orders according to their return dates.
 */
using System;
using System.Linq;
using System.Net;
using System.Web.Mvc;
using PagedList;
using Quanlixe.Controllers;
using Quanlixe.Models;
using Xunit;

namespace Quanlixe.Tests
{
    public class IndexTests : CoSoDuLieu
    {
        [Fact]
        public void NguoiChuaDangNhapBiChan()
        {
            var controller = Controller();
            // Calling an action directly skips MVC's filter pipeline, so each AuthorizeAttribute
            // on the controller is run here by hand against an Index context.
            var action = new ReflectedControllerDescriptor(typeof(LenhDieuXesController)).FindAction(controller.ControllerContext, "Index");
            var context = new AuthorizationContext(controller.ControllerContext, action);
            foreach (var filter in typeof(LenhDieuXesController).GetCustomAttributes(typeof(AuthorizeAttribute), true).Cast<AuthorizeAttribute>())
            {
                filter.OnAuthorization(context);
            }
            Assert.IsType<HttpUnauthorizedResult>(context.Result);
        }

        [Fact]
        public void LocTheoThangNamTimTheoNguoiDungVaPhanTrang()
        {
            var thang3 = new DateTime(2024, 3, 5);
            Them(Enumerable.Range(1, 11).Select(i => Lenh(i, "77A-001.23", thang3, thang3, true)).ToArray());
            Them(Lenh(12, "77A-001.23", thang3, thang3, true, nguoiDung: 2), Lenh(13, "77A-001.23", thang3.AddMonths(1), thang3.AddMonths(1), true));

            // Orders 1 to 12 fall in March 2024 and order 13 in April, so 12 rows match. With 10
            // per page, page 2 holds the last two, ids 2 then 1, which shows the listing runs in
            // descending id.
            var trang2 = (IPagedList<LenhDieuXe>)((ViewResult)Controller().Index(null, 10, 2, 3, 2024)).Model;
            Assert.Equal(new[] { 2, 1 }, trang2.Select(l => l.ID));
            Assert.Equal(2, trang2.PageCount);

            // Only order 12 was created with user 2, so this search for Long must match on the
            // user's name and exclude user 1's orders.
            var timKiem = (IPagedList<LenhDieuXe>)((ViewResult)Controller().Index("Long", 20, 1, 3, 2024)).Model;
            Assert.Equal(new[] { 12 }, timKiem.Select(l => l.ID));

            var tatCa = (IPagedList<LenhDieuXe>)((ViewResult)Controller().Index(null, null, null, null, null)).Model;
            // With every argument null, no month filter applies to the 13 orders. The first page
            // holds ids 13 down to 4, so the default page size is 10.
            Assert.Equal(Enumerable.Range(4, 10).Reverse(), tatCa.Select(l => l.ID));
        }

        [Fact]
        public void TrangThaiTheoNgayVeDuocLuu()
        {
            // Orders 1 and 2 are seeded with the opposite of their expected Status, and order 3
            // with the expected one. After Index runs, only order 1, which returned yesterday,
            // reads true; order 2 returns today and order 3 in two days, so both read false.
            Them(Lenh(1, "77A-001.23", homNay.AddDays(-3), homNay.AddDays(-1), false),
                 Lenh(2, "77A-001.23", homNay.AddDays(-3), homNay, true),
                 Lenh(3, "77A-001.23", homNay, homNay.AddDays(2), false));
            Controller().Index(null, null, null, null, null);
            Assert.True(Doc(1).Status);
            Assert.False(Doc(2).Status);
            Assert.False(Doc(3).Status);
        }

        [Fact]
        public void ChiTietTraVe400Hoac404()
        {
            // A null id gives 400 and an id that is not stored gives 404, for both Details and
            // Edit.
            Assert.Equal((int)HttpStatusCode.BadRequest, ((HttpStatusCodeResult)Controller().Details(null)).StatusCode);
            Assert.IsType<HttpNotFoundResult>(Controller().Details(99));
            Assert.Equal((int)HttpStatusCode.BadRequest, ((HttpStatusCodeResult)Controller().Edit((int?)null)).StatusCode);
            Assert.IsType<HttpNotFoundResult>(Controller().Edit(99));
        }

        [Fact]
        public void ChiTietHienLenhVaCapNhatTrangThaiMoiLenh()
        {
            Them(Lenh(1, "77A-045.67", homNay, homNay.AddDays(1), false, laiXe: 2),
                 Lenh(2, "77A-001.23", homNay.AddDays(-3), homNay.AddDays(-1), false));
            var lenh = (LenhDieuXe)((ViewResult)Controller().Details(1)).Model;
            // Order 1 was made with driver 2, vehicle 77A-045.67, user 1 and ChucVuID 1. These
            // names must come from the seed rows of the schema script.
            Assert.Equal("Trần Minh Đức", lenh.LaiXe.HoTenLaiXe);
            Assert.Equal("77A-045.67", lenh.Xe.TenBienKiemSoat);
            Assert.Equal("Phạm Thị Hoa", lenh.NguoiDungXe.HoTenNguoiDungXe);
            Assert.Equal("Giám đốc", lenh.ChucVu.TenChucVu);
            // Details also rewrites other stored orders: order 2, which returned yesterday and was
            // stored false, reads back as true.
            Assert.True(Doc(2).Status);
        }
    }
}
