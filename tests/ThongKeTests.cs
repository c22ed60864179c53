/*
 * Checks the monthly trip statistics actions of the controller from Controller(): the on-screen
 * summary per plate, the per-plate detail list and the two Excel exports. Each test seeds the same
 * seven trips through ThemChuyen, calls an action for March 2024, and reads the result back,
 * either from the view model or by opening the returned workbook with EPPlus. The seed data is
 * chosen so that each month, flag and filter rule can be traced to the rows and totals the tests
 * assert.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web.Mvc;
using OfficeOpenXml;
using Quanlixe.Models;
using Xunit;

namespace Quanlixe.Tests
{
    public class ThongKeTests : CoSoDuLieu
    {
        /// <summary>
        /// Anchor date. Offsets from it land on 31 March (+21), 1 April (+22), 27 February (-12,
        /// since 2024 is a leap year) and 8 March (-2), so some trips straddle month edges.
        /// </summary>
        private readonly DateTime thang3 = new DateTime(2024, 3, 10);

        private void ThemChuyen()
        {
            // Each trip gives a contrast: trip 2 changes laiXe and trip 3 nguoiDung against trip
            // 1, trip 6 differs only by passing false, trip 5 returns in April, and trip 7 lies in
            // February.
            Them(Lenh(1, "77A-001.23", thang3, thang3, true, 100, 8),
                 Lenh(2, "77A-001.23", thang3, thang3.AddDays(21), true, null, null, laiXe: 2),
                 Lenh(3, "77A-001.23", thang3.AddDays(-12), thang3.AddDays(-2), true, 50, 4, nguoiDung: 2),
                 Lenh(4, "77A-045.67", thang3, thang3, true, 200, 20, laiXe: 2),
                 Lenh(5, "77A-045.67", thang3, thang3.AddDays(22), true, 40, 4),
                 Lenh(6, "77A-001.23", thang3, thang3, false, 70, 7),
                 Lenh(7, "77B-123.45", thang3.AddMonths(-1), thang3.AddMonths(-1), true, 10, 1));
        }

        [Fact]
        public void ThongKeCongTheoBienSoChuyenDaXongTrongThangVe()
        {
            ThemChuyen();
            // For 77A-001.23, trips 1 and 3 give 100 + 50 = 150 km and 8 + 4 = 12 fuel, and trip
            // 2's null values add nothing. Trip 3 left in February but returned on 8 March and
            // still counts. Trip 5 returns on 1 April and does not, so 77A-045.67 holds only trip
            // 4's 200.
            var result = (ViewResult)Controller().Thongke(3, 2024, null, null);
            var dong = ((List<word>)result.Model).ToDictionary(w => w.TenBienKiemSoat);
            Assert.Equal(2, dong.Count);
            Assert.Equal(150, dong["77A-001.23"].TongKM);
            Assert.Equal(12, dong["77A-001.23"].TongNhienLieu);
            Assert.Equal(200, dong["77A-045.67"].TongKM);

            // "001" matches just 77A-001.23. With the driver name also given, that plate row is
            // still expected, but with TongKM 0.
            var locLaiXe = (List<word>)((ViewResult)Controller().Thongke(3, 2024, "001", "Đức")).Model;
            Assert.Equal("77A-001.23", locLaiXe.Single().TenBienKiemSoat);
            Assert.Equal(0, locLaiXe.Single().TongKM);
        }

        [Fact]
        public void ChiTietBienSo()
        {
            // The null-plate case runs before seeding, so an empty database is enough.
            Assert.Equal((int)HttpStatusCode.BadRequest, ((HttpStatusCodeResult)Controller().Chitiet(null, 3, 2024, null, null)).StatusCode);
            ThemChuyen();
            var lenh = (List<LenhDieuXe>)((ViewResult)Controller().Chitiet("77A-001.23", 3, 2024, null, null)).Model;
            Assert.Equal(new[] { 1, 2, 3 }, lenh.Select(l => l.ID).OrderBy(i => i));
            lenh = (List<LenhDieuXe>)((ViewResult)Controller().Chitiet("77A-001.23", 3, 2024, null, "An")).Model;
            // Trip 2 drops out while trip 3 stays. This shows that the last argument filters on
            // the driver (laiXe) rather than the user (nguoiDung).
            Assert.Equal(new[] { 1, 3 }, lenh.Select(l => l.ID).OrderBy(i => i));
        }

        [Fact]
        public void XuatLichTrinhExcel()
        {
            ThemChuyen();
            // The month is zero-padded in this file name, unlike the Tkt export below.
            var file = (FileContentResult)Controller().ExportToExcel(3, 2024, "Hoa");
            Assert.Equal("Lịch trình_03_2024.xlsx", file.FileDownloadName);
            using (var package = new ExcelPackage(new MemoryStream(file.FileContents)))
            {
                var sheet = package.Workbook.Worksheets[1];
                Assert.Equal("Họ tên lái xe", sheet.Cells[1, 2].Text);
                // Pairs column 3 (plate) with column 10 (a dd/MM/yyyy date) per data row. Range(2,
                // End.Row - 1) covers rows 2 to End.Row, so End.Row 5 gives four entries.
                var bienSo = Enumerable.Range(2, sheet.Dimension.End.Row - 1).Select(r => sheet.Cells[r, 3].Text + "/" + sheet.Cells[r, 10].Text).ToList();
                Assert.Equal(4, bienSo.Count);
                Assert.Contains("77A-045.67/10/03/2024", bienSo);
                Assert.Equal("Phạm Thị Hoa", sheet.Cells[2, 4].Text);
                Assert.Equal("A95", sheet.Cells[2, 14].Text);
            }
        }

        [Fact]
        public void ThongKeNhienLieuExcel()
        {
            ThemChuyen();
            Them(Lenh(8, "77B-123.45", thang3, thang3, true, 30, 3));
            // The Lenh call here takes no fuel type, so the type is changed on the stored row
            // through a fresh context before the export reads it.
            using (var db = new quanlixeEntities())
            {
                db.LenhDieuXes.Find(8).LoaiNhienLieu = "DO";
                db.SaveChanges();
            }
            var file = (FileStreamResult)Controller().Tkt(3, 2024, null, null);
            Assert.Equal("Thống kê_3_2024.xlsx", file.FileDownloadName);
            using (var package = new ExcelPackage(file.FileStream))
            {
                var sheet = package.Workbook.Worksheets[1];
                var row = 7;
                var bienSo = new List<string>();
                // Numeric cells read back from the workbook are doubles. The loop therefore stops
                // at the first row whose column 1 is not numeric, which leaves row on the first
                // total line.
                for (; sheet.Cells[row, 1].Value is double; row++) bienSo.Add(sheet.Cells[row, 2].Text);
                // The list holds trips 1, 2 and 3, trip 4 and trip 8. Trips 5, 6 and 7 drop out as
                // in the summary.
                Assert.Equal(new[] { "77A-001.23", "77A-001.23", "77A-001.23", "77A-045.67", "77B-123.45" }, bienSo.OrderBy(b => b));
                // The kilometres of those rows add up as 100 + 0 + 50 + 200 + 30 = 380.
                Assert.Equal(380.0, sheet.Cells[row, 4].Value);
                Assert.Equal(12.0, sheet.Cells[row + 1, 4].Value);
                Assert.Equal(20.0, sheet.Cells[row + 2, 4].Value);
            }
        }
    }
}
