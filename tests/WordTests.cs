/*
 * Checks the Word exports built from a word model: each action must return a .docx with the
 * expected file name whose body text holds the model's values. The shared model fixture feeds
 * every document test. NoiDung unpacks the returned bytes with the Open XML SDK and hands back the
 * body text for Contains checks. One test seeds earlier trips to see which one the combined form
 * reports as the previous trip. The last test checks how NumberToWords spells amounts in
 * Vietnamese.
 */
using System;
using System.IO;
using System.Web.Mvc;
using DocumentFormat.OpenXml.Packaging;
using Quanlixe.Models;
using Xunit;

namespace Quanlixe.Tests
{
    public class WordTests : CoSoDuLieu
    {
        /// <summary>
        /// Values such as 300 km, 24 fuel, DinhMuc100km 8 and NgayDi 5 March reappear as expected
        /// text, and the seeded trips are dated against NgayDi.
        /// </summary>
        private readonly word model = new word
        {
            ID = 7, Xe = "77A-001.23", BienKiemSoatID = "77A-001.23", HoTenLaiXe = "Nguyễn Văn An", HoTenNguoiDungXe = "Phạm Thị Hoa",
            ChucVu = "Giám đốc", DonViCongTac = "Văn phòng Sở", DiaDiemCongTac = "Quy Nhơn", NoiDungCongViec = "Kiểm tra trạm",
            CanBoDiCung = "Vũ Thị Lan", NgayDi = new DateTime(2024, 3, 5), NgayVe = new DateTime(2024, 3, 7),
            TongSoKMDaDi = 300, NhienLieuDaCap = 24, LoaiNhienLieu = "A95", DinhMuc100km = 8,
        };

        /// <summary>
        /// InnerText joins all runs without separators, so expected strings may span a label and
        /// its value. Any '$' left anywhere in the body fails the test.
        /// </summary>
        private static string NoiDung(ActionResult result, string tenFile)
        {
            var file = (FileContentResult)result;
            Assert.Equal(tenFile, file.FileDownloadName);
            using (var doc = WordprocessingDocument.Open(new MemoryStream(file.FileContents), false))
            {
                var text = doc.MainDocumentPart.Document.Body.InnerText;
                Assert.DoesNotContain("$", text);
                return text;
            }
        }

        [Fact]
        public void GiayDeNghiSuDungXe()
        {
            var text = NoiDung(Controller().GenerateDocument(model), "Giấy đề nghị sử dụng xe.docx");
            foreach (var s in new[] { "Phạm Thị Hoa", "Giám đốc", "05/03/2024", "Quy Nhơn", "Vũ Thị Lan" }) Assert.Contains(s, text);
        }

        [Fact]
        public void LenhDieuXe()
        {
            var text = NoiDung(Controller().LenhDieuXe(model), "Lệnh điều xe.docx");
            foreach (var s in new[] { "Số: 7", "77A-001.23", "Nguyễn Văn An", "Phạm Thị Hoa", "Văn phòng Sở", "Kiểm tra trạm", "07/03/2024", "đã đi: 300", "đã cấp: 24", "A95" }) Assert.Contains(s, text);
        }

        [Fact]
        public void CapNhienLieu()
        {
            var text = NoiDung(Controller().CapNhienLieu(model), "Cấp nhiên liệu.docx");
            foreach (var s in new[] { "Số: 7", "Nguyễn Văn An", "Văn phòng Sở", "05/03/2024", "07/03/2024", "đã đi: 300", "đã cấp: 24", "A95" }) Assert.Contains(s, text);
        }

        [Fact]
        public void CapNhienLieuVaLenhDieuXeLayChuyenGanNhat()
        {
            var text = NoiDung(Controller().CapNhienLieuvaLenhDieuXe(model), "Lệnh điều xe và cấp nhiên liệu.docx");
            // With no earlier trips stored, the previous-trip fields are empty, so their labels
            // run straight into each other.
            Assert.Contains("gần nhất: Số km đã đi lần trước: Số xăng đã sử dụng lần trước: Số xăng còn lại: Nhiên", text);
            Assert.Contains("Viết bằng chữ: hai mươi bốn lít", text);

            var truoc = new DateTime(2024, 3, 1);
            // The expected values come from trip 3 alone. Trip 2 has identical dates but is not
            // chosen, trip 4 passes false, and trip 5 is another plate. Trip 6, which returns on
            // the model's NgayDi with the model's own 300/24, is not taken either.
            Them(Lenh(1, "77A-001.23", truoc.AddDays(-9), truoc.AddDays(-8), true, 100, 8),
                 Lenh(2, "77A-001.23", truoc.AddDays(-1), truoc, true, 250, 20),
                 Lenh(3, "77A-001.23", truoc.AddDays(-1), truoc, true, 256, 20.5),
                 Lenh(4, "77A-001.23", truoc.AddDays(-1), truoc.AddDays(3), false, 300, 24),
                 Lenh(5, "77A-045.67", truoc.AddDays(-1), truoc.AddDays(2), true, 300, 30),
                 Lenh(6, "77A-001.23", truoc, model.NgayDi.Value, true, 300, 24));
            // Remaining fuel is set directly on trip 3, so the test can check that a negative
            // value is printed with its sign.
            using (var db = new quanlixeEntities())
            {
                var lenh3 = db.LenhDieuXes.Find(3);
                lenh3.NhienLieuConLai = -12.5;
                db.SaveChanges();
            }
            text = NoiDung(Controller().CapNhienLieuvaLenhDieuXe(model), "Lệnh điều xe và cấp nhiên liệu.docx");
            foreach (var s in new[] { "Lái xe: Nguyễn Văn An", "gần nhất: 8", "lần trước: 256", "lần trước: 20.5", "còn lại: -12.5", "Định mức (lít/100 km): 8", "Số km dự kiến: 300" }) Assert.Contains(s, text);
        }

        [Fact]
        public void DocSoThanhChu()
        {
            var controller = Controller();
            // 25.26 comes out as 25.3, with one decimal digit spoken after "phẩy".
            Assert.Equal("hai mươi năm phẩy ba lít", controller.NumberToWords(25.26f));
            Assert.Equal("không lít", controller.NumberToWords(0));
            Assert.Equal("không phẩy năm lít", controller.NumberToWords(0.5f));
            Assert.Equal("mười bảy lít", controller.NumberToWords(17));
            Assert.Equal("ba mươi lít", controller.NumberToWords(30));
            // "lẻ" marks the zero tens in 105, while 1020 spells out its zero hundreds as "không
            // trăm".
            Assert.Equal("một trăm lẻ năm phẩy năm lít", controller.NumberToWords(105.5f));
            Assert.Equal("một nghìn không trăm hai mươi lít", controller.NumberToWords(1020));
        }
    }
}
