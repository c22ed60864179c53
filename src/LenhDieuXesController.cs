using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Mvc;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using PagedList;
using Quanlixe.Models;

namespace Quanlixe.Controllers
{
    /// <summary>
    /// Every action needs a signed-in user.
    /// </summary>
    [Authorize]
    public class LenhDieuXesController : Controller
    {

        /// <summary>
        /// One context per controller instance, released in Dispose.
        /// </summary>
        private quanlixeEntities db = new quanlixeEntities();

        public ActionResult Index(string searchTerm, int? size, int? page, int? month, int? year)
        {
            // Lấy danh sách lệnh điều xe
            var lenhdieuxes = db.LenhDieuXes
                .Include(l => l.ChucVu)
                .Include(l => l.Xe)
                .Include(l => l.LaiXe)
                .Include(l => l.NguoiDungXe);

            if (month.HasValue && year.HasValue)
            {
                lenhdieuxes = lenhdieuxes.Where(l => l.NgayDi.HasValue
                    && l.NgayDi.Value.Month == month.Value
                    && l.NgayDi.Value.Year == year.Value);

                // The month and year are only passed to the view when both are given. A single
                // value is ignored.
                ViewBag.Month = month.Value; // Truyền tháng đã chọn vào ViewBag
                ViewBag.Year = year.Value; // Truyền năm đã chọn vào ViewBag
            }

            //// Kiểm tra và cập nhật trạng thái
            var now = DateTime.Now;
            foreach (var lenhDieuXe in lenhdieuxes)
            {
                // This rule is applied to every order that matches the month filter, before the
                // search term is applied, and it is saved on each visit. A return date before
                // today marks the order finished. A return date of today sets it back to not
                // finished. Future or missing return dates are left alone.
                if (lenhDieuXe.NgayVe.HasValue && lenhDieuXe.NgayVe.Value < now.Date)
                {
                    if (lenhDieuXe.Status.HasValue && lenhDieuXe.Status.Value == false)
                    {
                        lenhDieuXe.Status = true; // Cập nhật trạng thái thành "Hoàn thành"
                    }
                }
                else if (lenhDieuXe.NgayVe.HasValue
                    && lenhDieuXe.Status.HasValue && lenhDieuXe.NgayVe.Value == now.Date)
                {
                    lenhDieuXe.Status = false;
                }
            }
            db.SaveChanges();

            List<SelectListItem> sizelist = new List<SelectListItem>
            {
                new SelectListItem {Text = "10", Value = "10"},
                new SelectListItem {Text = "20", Value = "20"}
            };
            ViewBag.size = sizelist;
            ViewBag.currentSize = size;
            var pageSize = size ?? 10;
            var pageNumber = page ?? 1;

            if (!string.IsNullOrEmpty(searchTerm))
            {
                // The search runs after the status pass, so it narrows only the page, not which
                // orders get updated.
                lenhdieuxes = lenhdieuxes.Where(l => l.NguoiDungXe.HoTenNguoiDungXe.Contains(searchTerm));
            }

            // Newest orders come first by ID. The size list offers 10 or 20, and the default is 10
            // per page.
            var pagedResult = lenhdieuxes.OrderByDescending(l => l.ID).ToPagedList(pageNumber, pageSize);

            return View(pagedResult);
        }



        public ActionResult Details(int? id)
        {
            if (id == null)
            {
                return new HttpStatusCodeResult(HttpStatusCode.BadRequest);
            }
            LenhDieuXe lenhDieuXe = db.LenhDieuXes.Find(id);
            if (lenhDieuXe == null)
            {
                return HttpNotFound();
            }

            var lenhdieuxes = db.LenhDieuXes
            .Include(l => l.ChucVu)
            .Include(l => l.Xe)
            .Include(l => l.LaiXe)
            .Include(l => l.NguoiDungXe);

            var now = DateTime.Now;
            // This pass walks every order in the table, not just the one shown, and saves the
            // result, so opening one detail page can change the status of many rows.
            foreach (var lenhDieuDetails in lenhdieuxes)
            {
                if (lenhDieuDetails.NgayVe.HasValue && lenhDieuDetails.NgayVe.Value < now.Date)
                {
                    if (lenhDieuDetails.Status.HasValue && lenhDieuDetails.Status.Value == false)
                    {
                        lenhDieuDetails.Status = true; // Cập nhật trạng thái thành "Hoàn thành"
                    }
                }
                else if (lenhDieuDetails.NgayVe.HasValue
                    && lenhDieuDetails.Status.HasValue && lenhDieuDetails.NgayVe.Value == now.Date)
                {
                    lenhDieuDetails.Status = false;
                }
            }
            db.SaveChanges();
            return View(lenhDieuXe);
        }

        // GET: LenhDieuXes/Create
        public ActionResult Create()
        {
            ViewBag.ChucVuID = new SelectList(db.ChucVus, "ChucVuID", "TenChucVu");
            ViewBag.BienKiemSoatID = new SelectList(db.Xes, "BienKiemSoatID", "TenBienKiemSoat");
            ViewBag.LaiXeID = new SelectList(db.LaiXes, "LaiXeID", "HoTenLaiXe");
            ViewBag.HoTenNguoiDungXeID = new SelectList(db.NguoiDungXes, "HoTenNguoiDungXeID", "HoTenNguoiDungXe");
            return View();
        }

        // POST: LenhDieuXes/Create
        // Để tránh các cuộc tấn công quá mức đăng, hãy bật vào các thuộc tính mà bạn muốn liên kết. 
        // Để biết thêm chi tiết, hãy xem https://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create([Bind(Include = "ID,LaiXeID,BienKiemSoatID,HoTenNguoiDungXeID,ChucVuID,DiaDiemCongTac,NoiDungCongViec,CanBoDiCung,NgayDi,NgayVe,TongSoKMDaDi,NhienLieuDaCap,LoaiNhienLieu,")] LenhDieuXe lenhDieuXe)
        {
            // Both dates are required, and departure may equal return but not come after it.
            if (lenhDieuXe.NgayDi.HasValue && lenhDieuXe.NgayVe.HasValue)
            {
                if (lenhDieuXe.NgayDi.Value > lenhDieuXe.NgayVe.Value)
                {
                    ModelState.AddModelError("", "Ngày đi phải nhỏ hơn Ngày về.");
                }
            }
            else
            {
                ModelState.AddModelError("", "Vui lòng nhập đầy đủ ngày đi và ngày về.");
            }
            // Kiểm tra xem ID đã tồn tại trong cơ sở dữ liệu hay chưa
            var existingLenhDieuXe = db.LenhDieuXes.FirstOrDefault(x => x.ID == lenhDieuXe.ID);
            // When the ID is a duplicate, the form is returned at once, even if the date checks
            // also failed.
            if (existingLenhDieuXe != null)
            {
                ModelState.AddModelError("ID", "ID này đã tồn tại.");
                ViewBag.ChucVuID = new SelectList(db.ChucVus, "ChucVuID", "TenChucVu", lenhDieuXe.ChucVuID);
                ViewBag.BienKiemSoatID = new SelectList(db.Xes, "BienKiemSoatID", "TenBienKiemSoat", lenhDieuXe.BienKiemSoatID);
                ViewBag.LaiXeID = new SelectList(db.LaiXes, "LaiXeID", "HoTenLaiXe", lenhDieuXe.LaiXeID);
                ViewBag.HoTenNguoiDungXeID = new SelectList(db.NguoiDungXes, "HoTenNguoiDungXeID", "HoTenNguoiDungXe", lenhDieuXe.HoTenNguoiDungXeID);
                return View(lenhDieuXe);
            }

            var xe = db.Xes.Find(lenhDieuXe.BienKiemSoatID);
            // If no vehicle matches the posted plate, nothing is saved and the form is shown
            // again, even when the model is otherwise valid.
            if (xe != null && ModelState.IsValid)
            {


                // Assign the fuel type from the selected car
                lenhDieuXe.LoaiNhienLieu = xe.LoaiNhienLieu;

                if (xe.DinhMuc100km.HasValue && lenhDieuXe.TongSoKMDaDi.HasValue)
                {
                    // The fuel allocation is the distance in hundreds of km times the vehicle's
                    // rate per 100 km, rounded to one decimal. For example, 300 km at 8 per 100 km
                    // gives 3 × 8 = 24.0. If either value is missing, the field keeps the value
                    // that was bound from the form.
                    lenhDieuXe.NhienLieuDaCap = Math.Round((lenhDieuXe.TongSoKMDaDi.Value / 100) * xe.DinhMuc100km.Value, 1);
                }
                // New orders always start as not finished. Index or Details will flip them once
                // the return date has passed.
                lenhDieuXe.Status = false;
                db.LenhDieuXes.Add(lenhDieuXe);
                db.SaveChanges();
                return RedirectToAction("Index", new { page = 1 }); // Hoặc một URI khác nếu cần
            }

            ViewBag.ChucVuID = new SelectList(db.ChucVus, "ChucVuID", "TenChucVu", lenhDieuXe.ChucVuID);
            ViewBag.BienKiemSoatID = new SelectList(db.Xes, "BienKiemSoatID", "TenBienKiemSoat", lenhDieuXe.BienKiemSoatID);
            ViewBag.LaiXeID = new SelectList(db.LaiXes, "LaiXeID", "HoTenLaiXe", lenhDieuXe.LaiXeID);
            ViewBag.HoTenNguoiDungXeID = new SelectList(db.NguoiDungXes, "HoTenNguoiDungXeID", "HoTenNguoiDungXe", lenhDieuXe.HoTenNguoiDungXeID);
            return View(lenhDieuXe);
        }



        // GET: LenhDieuXes/Edit/5
        public ActionResult Edit(int? id)
        {
            if (id == null)
            {
                return new HttpStatusCodeResult(HttpStatusCode.BadRequest);
            }
            LenhDieuXe lenhDieuXe = db.LenhDieuXes.Find(id);
            if (lenhDieuXe == null)
            {
                return HttpNotFound();
            }
            ViewBag.ChucVuID = new SelectList(db.ChucVus, "ChucVuID", "TenChucVu", lenhDieuXe.ChucVuID);
            ViewBag.BienKiemSoatID = new SelectList(db.Xes, "BienKiemSoatID", "TenBienKiemSoat", lenhDieuXe.BienKiemSoatID);
            ViewBag.LaiXeID = new SelectList(db.LaiXes, "LaiXeID", "HoTenLaiXe", lenhDieuXe.LaiXeID);
            ViewBag.HoTenNguoiDungXeID = new SelectList(db.NguoiDungXes, "HoTenNguoiDungXeID", "HoTenNguoiDungXe", lenhDieuXe.HoTenNguoiDungXeID);
            return View(lenhDieuXe);
        }

        // POST: LenhDieuXes/Edit/5
        // Để tránh các cuộc tấn công quá mức đăng, hãy bật vào các thuộc tính mà bạn muốn liên kết. 
        // Để biết thêm chi tiết, hãy xem https://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit([Bind(Include = "ID,LaiXeID,BienKiemSoatID,HoTenNguoiDungXeID,ChucVuID,DiaDiemCongTac,NoiDungCongViec,CanBoDiCung,NgayDi,NgayVe,TongSoKMDaDi,TongSoKMThucTe,NhienLieuSuDungThucTe,NhienLieuConLai,Status")] LenhDieuXe lenhDieuXe)
        {
            if (ModelState.IsValid)
            {
                var existingLenhDieuXe = db.LenhDieuXes.Find(lenhDieuXe.ID);

                // If the ID no longer exists, the code falls through and shows the form again
                // instead of returning a not-found result.
                if (existingLenhDieuXe != null)
                {
                    // Cập nhật các giá trị từ lenhDieuXe vào existingLenhDieuXe
                    existingLenhDieuXe.LaiXeID = lenhDieuXe.LaiXeID;
                    existingLenhDieuXe.BienKiemSoatID = lenhDieuXe.BienKiemSoatID;
                    existingLenhDieuXe.HoTenNguoiDungXeID = lenhDieuXe.HoTenNguoiDungXeID;
                    existingLenhDieuXe.ChucVuID = lenhDieuXe.ChucVuID;
                    existingLenhDieuXe.DiaDiemCongTac = lenhDieuXe.DiaDiemCongTac;
                    existingLenhDieuXe.NoiDungCongViec = lenhDieuXe.NoiDungCongViec;
                    existingLenhDieuXe.CanBoDiCung = lenhDieuXe.CanBoDiCung;
                    existingLenhDieuXe.NgayDi = lenhDieuXe.NgayDi;
                    existingLenhDieuXe.NgayVe = lenhDieuXe.NgayVe;
                    existingLenhDieuXe.TongSoKMDaDi = lenhDieuXe.TongSoKMDaDi;

                    // Tính toán NhienLieuDaCap nếu TongSoKMDaDi có giá trị
                    var xe = db.Xes.Find(existingLenhDieuXe.BienKiemSoatID);
                    if (xe != null)
                    {
                        if (existingLenhDieuXe.TongSoKMDaDi.HasValue && xe.DinhMuc100km.HasValue)
                        {
                            // The allocation is recomputed with the same formula as Create, using
                            // the vehicle currently assigned. Here the earlier stored value stays
                            // if either input is missing.
                            existingLenhDieuXe.NhienLieuDaCap = Math.Round((existingLenhDieuXe.TongSoKMDaDi.Value / 100) * xe.DinhMuc100km.Value, 1);
                        }
                    }

                    // Cập nhật trạng thái nếu NgayVe không sau hôm nay
                    DateTime ngayHienTai = DateTime.Now.Date; // Lấy ngày hiện tại
                    // Status is recomputed here from NgayVe, so the posted Status value never
                    // decides it. A trip counts as finished once its return date is today or
                    // earlier.
                    if (existingLenhDieuXe.NgayVe.HasValue && existingLenhDieuXe.NgayVe.Value.Date <= ngayHienTai)
                    {
                        existingLenhDieuXe.Status = true;
                    }
                    else
                    {
                        existingLenhDieuXe.Status = false;
                    }

                    // Chỉ nhập TongSoKMThucTe và NhienLieuSuDungThucTe nếu Status là true
                    if (existingLenhDieuXe.Status == true)
                    {
                        // Cập nhật TongSoKMThucTe
                        existingLenhDieuXe.TongSoKMThucTe = lenhDieuXe.TongSoKMThucTe;
                        if (xe != null)
                        {
                            // Tính toán NhienLieuSuDungThucTe dựa trên TongSoKMThucTe
                            if (existingLenhDieuXe.TongSoKMThucTe.HasValue && xe.DinhMuc100km.HasValue)
                            {
                                // Actual fuel uses the same rate applied to actual km. For
                                // example, 256 km at 8 per 100 km gives 20.48, rounded to 20.5.
                                existingLenhDieuXe.NhienLieuSuDungThucTe = Math.Round((existingLenhDieuXe.TongSoKMThucTe.Value / 100) * xe.DinhMuc100km.Value, 1);

                                if (existingLenhDieuXe.NhienLieuDaCap.HasValue && existingLenhDieuXe.NhienLieuSuDungThucTe.HasValue)
                                {
                                    // The remainder is allocated fuel minus actual fuel, and it
                                    // can be negative. For example, 24 − 20.5 = 3.5.
                                    existingLenhDieuXe.NhienLieuConLai = Math.Round(existingLenhDieuXe.NhienLieuDaCap.Value - existingLenhDieuXe.NhienLieuSuDungThucTe.Value, 1);
                                }
                            }
                        }
                    }

                    // The entity is tracked from Find, so this marks every column as modified, not
                    // only the copied ones.
                    db.Entry(existingLenhDieuXe).State = EntityState.Modified;
                    db.SaveChanges();
                    return RedirectToAction("Details", new { id = lenhDieuXe.ID }); // Hoặc một URI khác nếu cần
                }
            }
            ViewBag.ChucVuID = new SelectList(db.ChucVus, "ChucVuID", "TenChucVu", lenhDieuXe.ChucVuID);
            ViewBag.BienKiemSoatID = new SelectList(db.Xes, "BienKiemSoatID", "TenBienKiemSoat", lenhDieuXe.BienKiemSoatID);
            ViewBag.LaiXeID = new SelectList(db.LaiXes, "LaiXeID", "HoTenLaiXe", lenhDieuXe.LaiXeID);
            ViewBag.HoTenNguoiDungXeID = new SelectList(db.NguoiDungXes, "HoTenNguoiDungXeID", "HoTenNguoiDungXe", lenhDieuXe.HoTenNguoiDungXeID);
            return View(lenhDieuXe);
        }



        // POST: LenhDieuXes/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id)
        {
            LenhDieuXe lenhDieuXe = db.LenhDieuXes.Find(id);
            if (lenhDieuXe == null)
            {
                return HttpNotFound();
            }
            db.LenhDieuXes.Remove(lenhDieuXe);
            db.SaveChanges();
            return RedirectToAction("Index");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                db.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Form download actions fill a Word template from the posted model and do not read the
        /// database.
        /// </summary>
        [HttpPost]
        public ActionResult GenerateDocument(word model)
        {
            // Đường dẫn đến tài liệu Word mẫu
            string templatePath = Server.MapPath("~/App_Data/temp1.docx");

            // Tạo đường dẫn tạm thời cho tài liệu đã chỉnh sửa
            string tempFilePath = Path.GetTempFileName();
            // The template is copied so the shared file in App_Data is never changed. Each request
            // edits its own temp copy.
            System.IO.File.Copy(templatePath, tempFilePath, true);

            using (WordprocessingDocument wordDoc = WordprocessingDocument.Open(tempFilePath, true))
            {
                Body body = wordDoc.MainDocumentPart.Document.Body;

                // Thay thế các trường trong tài liệu với giá trị từ model
                ReplaceText(body, "$HoTenNguoiDungXe", model.HoTenNguoiDungXe ?? "");
                ReplaceText(body, "$ChucVu", model.ChucVu ?? "");
                ReplaceText(body, "$NgayDi", model.NgayDi.HasValue ? model.NgayDi.Value.ToString("dd/MM/yyyy") : "");
                ReplaceText(body, "$DiaDiemCongTac", model.DiaDiemCongTac ?? "");
                ReplaceText(body, "$CanBoDiCung", model.CanBoDiCung ?? "");
                ReplaceText(body, "$currendate", DateTime.Now.ToString(" 'ZenlaZo' 'ngày' dd 'tháng' MM 'năm' yyyy"));

                // Lưu các thay đổi vào tài liệu
                wordDoc.MainDocumentPart.Document.Save();
            }

            byte[] fileContent;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // The file is read back only after the WordprocessingDocument is disposed, so the
                // saved package is complete.
                using (FileStream fileStream = new FileStream(tempFilePath, FileMode.Open, FileAccess.Read))
                {
                    fileStream.CopyTo(memoryStream);
                }
                fileContent = memoryStream.ToArray();
            }

            // Xóa file tạm
            System.IO.File.Delete(tempFilePath);

            // Đặt tên file cho tài liệu đã chỉnh sửa
            string fileName = $"Giấy đề nghị sử dụng xe.docx";

            // The file is deleted before returning, so the whole content has to be in memory
            // already.
            return File(fileContent, "application/vnd.openxmlformats-officedocument.wordprocessingml.document", fileName);
        }

        [HttpPost]
        public ActionResult LenhDieuXe(word model)
        {
            // Đường dẫn đến tài liệu Word mẫu
            string templatePath = Server.MapPath("~/App_Data/temp2.docx");

            // Tạo đường dẫn tạm thời cho tài liệu đã chỉnh sửa
            string tempFilePath = Path.GetTempFileName();
            System.IO.File.Copy(templatePath, tempFilePath, true);

            using (WordprocessingDocument wordDoc = WordprocessingDocument.Open(tempFilePath, true))
            {
                Body body = wordDoc.MainDocumentPart.Document.Body;

                // Thay thế các trường trong tài liệu với giá trị từ model
                ReplaceText(body, "$ID", model.ID.ToString());
                ReplaceText(body, "$Xe", model.Xe ?? "");
                ReplaceText(body, "$HoTenNguoiLaiXe", model.HoTenLaiXe ?? "");
                ReplaceText(body, "$HoTenNguoiDungXe", model.HoTenNguoiDungXe ?? "");
                ReplaceText(body, "$ChucVu", model.ChucVu ?? "");
                ReplaceText(body, "$DonViCongTac", model.DonViCongTac ?? "");
                ReplaceText(body, "$DiaDiemCongTac", model.DiaDiemCongTac ?? "");
                ReplaceText(body, "$NoiDungCongViec", model.NoiDungCongViec ?? "");
                ReplaceText(body, "$CanBoDiCung", model.CanBoDiCung ?? "");
                ReplaceText(body, "$NgayDi", model.NgayDi.HasValue ? model.NgayDi.Value.ToString("dd/MM/yyyy") : "");
                ReplaceText(body, "$NgayVe", model.NgayVe.HasValue ? model.NgayVe.Value.ToString("dd/MM/yyyy") : "");
                // The pattern "0.##" drops trailing zeros. For example, 24.0 prints as "24" and
                // 20.48 stays "20.48".
                ReplaceText(body, "$TongsoKMDaDi", model.TongSoKMDaDi.HasValue ? model.TongSoKMDaDi.Value.ToString("0.##") : "");
                ReplaceText(body, "$NhienLieuDaCap", model.NhienLieuDaCap.HasValue ? model.NhienLieuDaCap.Value.ToString("0.##") : "");
                ReplaceText(body, "$LoaiNhienLieu", model.LoaiNhienLieu ?? "");
                ReplaceText(body, "$currentdate", DateTime.Now.ToString("'Ngày' dd 'tháng' MM 'năm' yyyy"));
                ReplaceText(body, "$thuong", DateTime.Now.ToString("'ngày' dd 'tháng' MM 'năm' yyyy"));
                // Lưu các thay đổi vào tài liệu
                wordDoc.MainDocumentPart.Document.Save();
            }

            byte[] fileContent;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (FileStream fileStream = new FileStream(tempFilePath, FileMode.Open, FileAccess.Read))
                {
                    fileStream.CopyTo(memoryStream);
                }
                fileContent = memoryStream.ToArray();
            }

            // Xóa file tạm
            System.IO.File.Delete(tempFilePath);

            // Đặt tên file cho tài liệu đã chỉnh sửa
            string fileName = $"Lệnh điều xe.docx";

            return File(fileContent, "application/vnd.openxmlformats-officedocument.wordprocessingml.document", fileName);
        }

        /// <summary>
        /// Unlike the other form actions, this one also answers GET.
        /// </summary>
        public ActionResult CapNhienLieu(word model)
        {
            // Đường dẫn đến tài liệu Word mẫu
            string templatePath = Server.MapPath("~/App_Data/temp3.docx");

            // Tạo đường dẫn tạm thời cho tài liệu đã chỉnh sửa
            string tempFilePath = Path.GetTempFileName();
            System.IO.File.Copy(templatePath, tempFilePath, true);

            using (WordprocessingDocument wordDoc = WordprocessingDocument.Open(tempFilePath, true))
            {
                Body body = wordDoc.MainDocumentPart.Document.Body;

                // Thay thế các trường trong tài liệu với giá trị từ model
                ReplaceText(body, "$ID", model.ID.ToString());
                ReplaceText(body, "$Xe", model.Xe ?? "");
                ReplaceText(body, "$HoTenLaiXe", model.HoTenLaiXe ?? "");
                ReplaceText(body, "$HoTenNguoiDungXe", model.HoTenNguoiDungXe ?? "");
                ReplaceText(body, "$ChucVu", model.ChucVu ?? "");
                ReplaceText(body, "$DiaDiemCongTac", model.DiaDiemCongTac ?? "");
                ReplaceText(body, "$DonViCongTac", model.DonViCongTac ?? "");
                ReplaceText(body, "$CanBoDiCung", model.CanBoDiCung ?? "");
                ReplaceText(body, "$NgayDi", model.NgayDi.HasValue ? model.NgayDi.Value.ToString("dd/MM/yyyy") : "");
                ReplaceText(body, "$NgayVe", model.NgayVe.HasValue ? model.NgayVe.Value.ToString("dd/MM/yyyy") : "");
                ReplaceText(body, "$TongSoKMDaDi", model.TongSoKMDaDi.HasValue ? model.TongSoKMDaDi.Value.ToString("0.##") : "");
                ReplaceText(body, "$NhienLieuDaCap", model.NhienLieuDaCap.HasValue ? model.NhienLieuDaCap.Value.ToString("0.##") : "");
                ReplaceText(body, "$LoaiNhienLieu", model.LoaiNhienLieu ?? "");
                ReplaceText(body, "$currentdate", DateTime.Now.ToString("'Ngày' dd 'tháng' MM 'năm' yyyy"));
                ReplaceText(body, "$thuong", DateTime.Now.ToString("'ngày' dd 'tháng' MM 'năm' yyyy"));
                // Lưu các thay đổi vào tài liệu
                wordDoc.MainDocumentPart.Document.Save();
            }

            byte[] fileContent;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (FileStream fileStream = new FileStream(tempFilePath, FileMode.Open, FileAccess.Read))
                {
                    fileStream.CopyTo(memoryStream);
                }
                fileContent = memoryStream.ToArray();
            }

            // Xóa file tạm
            System.IO.File.Delete(tempFilePath);

            // Đặt tên file cho tài liệu đã chỉnh sửa
            string fileName = $"Cấp nhiên liệu.docx";

            return File(fileContent, "application/vnd.openxmlformats-officedocument.wordprocessingml.document", fileName);
        }

        /// <summary>
        /// This only matches a placeholder that sits wholly inside a single Text run. A placeholder
        /// split across runs by Word formatting is left as it is.
        /// </summary>
        private void ReplaceText(Body body, string oldText, string newText)
        {
            foreach (var textElement in body.Descendants<Text>())
            {
                if (textElement.Text.Contains(oldText))
                {
                    // Every occurrence in every run is replaced. The placeholders' order in the
                    // callers matters only when one is a prefix of another.
                    textElement.Text = textElement.Text.Replace(oldText, newText);
                }
            }
        }

        // Phương thức xuất dữ liệu ra file Excel
        public ActionResult ExportToExcel(int? month, int? year, string searchTerm)
        {

            // Lấy danh sách lịch trình
            var lichTrinh = db.LenhDieuXes
               .Include(l => l.ChucVu)
               .Include(l => l.Xe)
               .Include(l => l.LaiXe)
               .Where(l => l.Status == true); // Lọc theo Status


            // This export filters by departure month, while Thongke and Tkt use return month, so
            // the same month can list different trips.
            if (month.HasValue && year.HasValue)
            {
                lichTrinh = lichTrinh.Where(l => l.NgayDi.HasValue
                    && l.NgayDi.Value.Month == month.Value
                    && l.NgayDi.Value.Year == year.Value);
            }

            if (!string.IsNullOrEmpty(searchTerm))
            {
                lichTrinh = lichTrinh.Where(l => l.NguoiDungXe.HoTenNguoiDungXe.Contains(searchTerm));
            }

            var dataList = lichTrinh.ToList();

            // Tạo file Excel
            using (var package = new ExcelPackage())
            {
                var worksheet = package.Workbook.Worksheets.Add("Lịch trình");

                // Thiết lập header
                worksheet.Cells[1, 1].Value = "STT";
                worksheet.Cells[1, 2].Value = "Họ tên lái xe";
                worksheet.Cells[1, 3].Value = "Biển kiểm soát";
                worksheet.Cells[1, 4].Value = "Họ tên người dùng xe";
                worksheet.Cells[1, 5].Value = "Chức vụ người dùng xe";
                worksheet.Cells[1, 6].Value = "Đơn vị công tác của người dùng xe";
                worksheet.Cells[1, 7].Value = "Địa điểm đến công tác";
                worksheet.Cells[1, 8].Value = "Nội dung công việc";
                worksheet.Cells[1, 9].Value = "Cán bộ đi cùng";
                worksheet.Cells[1, 10].Value = "Ngày đi";
                worksheet.Cells[1, 11].Value = "Ngày về";
                worksheet.Cells[1, 12].Value = "Dự kiến km";
                worksheet.Cells[1, 13].Value = "Số nhiên liệu đã cấp";
                worksheet.Cells[1, 14].Value = "Loại nhiên liệu cấp";

                // Thiết lập dữ liệu
                for (int i = 0; i < dataList.Count; i++)
                {
                    var data = dataList[i];
                    // Data starts at row 2 under the header, and STT counts from 1.
                    worksheet.Cells[i + 2, 1].Value = i + 1; // STT
                    worksheet.Cells[i + 2, 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left; // Căn trái STT
                    worksheet.Cells[i + 2, 2].Value = data.LaiXe.HoTenLaiXe; // Họ tên lái xe
                    worksheet.Cells[i + 2, 3].Value = data.Xe.TenBienKiemSoat; // Biển kiểm soát
                    worksheet.Cells[i + 2, 4].Value = data.NguoiDungXe.HoTenNguoiDungXe; // Họ tên người dùng xe
                    // Only ChucVu is null-guarded. The driver, vehicle and user navigations are
                    // read directly.
                    worksheet.Cells[i + 2, 5].Value = data.ChucVu?.TenChucVu; // Chức vụ
                    worksheet.Cells[i + 2, 6].Value = data.NguoiDungXe.DonViCongTac; // Đơn vị công tác
                    worksheet.Cells[i + 2, 7].Value = data.DiaDiemCongTac; // Địa điểm công tác
                    worksheet.Cells[i + 2, 8].Value = data.NoiDungCongViec; // Nội dung công việc
                    worksheet.Cells[i + 2, 9].Value = data.CanBoDiCung; // Cán bộ đi cùng
                    worksheet.Cells[i + 2, 10].Value = data.NgayDi.HasValue ? data.NgayDi.Value.ToString("dd/MM/yyyy") : ""; // Ngày đi
                    worksheet.Cells[i + 2, 11].Value = data.NgayVe.HasValue ? data.NgayVe.Value.ToString("dd/MM/yyyy") : ""; // Ngày về
                    worksheet.Cells[i + 2, 12].Value = data.TongSoKMDaDi.HasValue ? data.TongSoKMDaDi.Value.ToString("0.##") : ""; // Tổng số km đã đi
                    worksheet.Cells[i + 2, 13].Value = data.NhienLieuDaCap.HasValue ? data.NhienLieuDaCap.Value.ToString("0.##") : ""; // Nhiên liệu đã cấp
                    worksheet.Cells[i + 2, 14].Value = data.LoaiNhienLieu; // Loại nhiên liệu
                }

                // Tự động điều chỉnh độ rộng của các cột
                worksheet.Cells.AutoFitColumns();

                // Lưu dưới dạng chuỗi byte
                var stream = new MemoryStream();
                package.SaveAs(stream);
                stream.Position = 0;

                // Định dạng tên file
                string monthStr = month.HasValue ? month.Value.ToString("D2") : "";
                string yearStr = year.HasValue ? year.Value.ToString() : "";

                // Tên file xuất ra với định dạng: "Lịch trình_tháng_năm.xlsx"
                string fileName = $"Lịch trình_{monthStr}_{yearStr}.xlsx";

                // Trả về file Excel cho người dùng tải về
                return File(stream.ToArray(),
                            "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                            fileName);
            }
        }

        public ActionResult Thongke(int? month, int? year, string bienKiemSoat, string hoTenLaiXe)
        {
            // Lấy danh sách lịch trình
            var lichTrinh = db.LenhDieuXes
                .Include(l => l.ChucVu)
                .Include(l => l.Xe)
                .Include(l => l.NguoiDungXe)
                .Include(l => l.LaiXe)
                .Where(l => l.Status == true); // Lọc theo Status

            // Lọc theo tháng và năm nếu có giá trị
            if (month.HasValue && year.HasValue)
            {
                DateTime startDate = new DateTime(year.Value, month.Value, 1);
                DateTime endDate = startDate.AddMonths(1);
                // Thongke filters by return date within the month, using a half-open range: from
                // the first of the month, up to but not including the first of the next month.
                // ExportToExcel filters by departure date instead.
                lichTrinh = lichTrinh.Where(l => l.NgayVe >= startDate && l.NgayVe < endDate);
            }

            if (!string.IsNullOrEmpty(bienKiemSoat))
            {
                lichTrinh = lichTrinh.Where(l => l.Xe.TenBienKiemSoat.Contains(bienKiemSoat));
            }

            // Lọc theo LaiXe nếu có giá trị
            if (!string.IsNullOrEmpty(hoTenLaiXe))
            {
                lichTrinh = lichTrinh.Where(l => l.LaiXe.HoTenLaiXe.Contains(hoTenLaiXe));
            }

            // Trips are grouped per plate, and missing actual km or fuel counts as 0 in the sums.
            var thongKe = lichTrinh
            .GroupBy(l => l.Xe.TenBienKiemSoat)
            .Select(g => new word
            {
                TenBienKiemSoat = g.Key,
                TongKM = g.Sum(l => l.TongSoKMThucTe ?? 0),
                TongNhienLieu = g.Sum(l => l.NhienLieuSuDungThucTe ?? 0),

            })
            .ToList();

            // Gửi Month và Year đã lọc qua ViewBag
            ViewBag.Month = month;
            ViewBag.Year = year;
            ViewBag.BienKiemSoat = bienKiemSoat;
            ViewBag.LaiXe = hoTenLaiXe;

            return View(thongKe);
        }

        public ActionResult Chitiet(string id, int? month, int? year, string bienKiemSoat, string hoTenLaiXe)
        {
            if (string.IsNullOrEmpty(id))
            {
                return new HttpStatusCodeResult(HttpStatusCode.BadRequest, "ID không hợp lệ");
            }

            var lenhDieuXeDetails = db.LenhDieuXes
                                      .Include(l => l.ChucVu)
                                      .Include(l => l.Xe)
                                      .Include(l => l.NguoiDungXe)
                                      .Include(l => l.LaiXe)
                                      .Where(l => l.Xe.TenBienKiemSoat == id && l.Status == true );

            if (month.HasValue && year.HasValue)
            {
                // Like Thongke, this filters by return month, so the detail rows match the totals
                // shown there.
                lenhDieuXeDetails = lenhDieuXeDetails.Where(l => l.NgayVe.HasValue
                    && l.NgayVe.Value.Month == month.Value
                    && l.NgayVe.Value.Year == year.Value);
            }

            if (!string.IsNullOrEmpty(bienKiemSoat))
            {
                lenhDieuXeDetails = lenhDieuXeDetails.Where(l => l.Xe.TenBienKiemSoat.Contains(bienKiemSoat));
            }

            if (!string.IsNullOrEmpty(hoTenLaiXe))
            {
                lenhDieuXeDetails = lenhDieuXeDetails.Where(l => l.LaiXe.HoTenLaiXe.Contains(hoTenLaiXe));
            }

            var result = lenhDieuXeDetails.ToList();

            return View(result);
        }


        public ActionResult Tkt(int? month, int? year, string bienKiemSoat, string hoTenLaiXe)
        {
            DateTime startDate;
            DateTime endDate;

            // Nếu có tháng và năm, lọc theo tháng
            if (month.HasValue && year.HasValue)
            {
                startDate = new DateTime(year.Value, month.Value, 1);
                endDate = startDate.AddMonths(1); // Ngày đầu tiên của tháng sau
            }
            else
            {
                // With no month chosen, the range covers every date. Orders without a return date
                // still drop out, because the comparison fails.
                startDate = DateTime.MinValue;  // Không lọc theo tháng nếu không chọn tháng
                endDate = DateTime.MaxValue;    // Không lọc theo tháng nếu không chọn tháng
            }

            // Lọc lịch trình theo ngày, có tính tổng số km và tổng nhiên liệu theo biển kiểm soát
            var lichTrinh = db.LenhDieuXes
                .Include(l => l.ChucVu)
                .Include(l => l.Xe)
                .Include(l => l.NguoiDungXe)
                .Include(l => l.LaiXe)
                .Where(l => l.NgayVe >= startDate && l.NgayVe < endDate && l.Status == true) // Lọc theo Status
                .ToList();  // Lấy dữ liệu trước khi tính tổng

            // Lọc theo biển kiểm soát nếu có giá trị (sử dụng giá trị trực tiếp)
            var filteredData = lichTrinh
                .Where(l => string.IsNullOrEmpty(bienKiemSoat) || l.Xe.TenBienKiemSoat.Contains(bienKiemSoat));

            // Lọc theo hoTenLaiXe nếu có giá trị (sử dụng giá trị trực tiếp)
            var filteredData2 = filteredData
                .Where(l => string.IsNullOrEmpty(hoTenLaiXe) || l.LaiXe.HoTenLaiXe.Contains(hoTenLaiXe));

            // Thực hiện tính toán tổng số km và tổng nhiên liệu theo Biển kiểm soát
            var thongKe = filteredData2
                .Where(l => l.Status == true) // Lọc theo Status
                .Select(l => new word
                {
                    TenBienKiemSoat = l.Xe.TenBienKiemSoat,
                    TongSoKMThucTe = l.TongSoKMThucTe,
                    NhienLieuSuDungThucTe = l.NhienLieuSuDungThucTe,
                    LoaiNhienLieu = l.LoaiNhienLieu,
                    HoTenNguoiDungXe = l.NguoiDungXe.HoTenNguoiDungXe, // Lựa chọn giá trị từ NguoiDungXe
                    HoTenLaiXe = l.LaiXe.HoTenLaiXe,
                    Status = l.Status // Thêm trạng thái vào dữ liệu
                })
                .ToList();

            // Tính tổng km và tổng nhiên liệu
            double? tongKm = thongKe
                .Where(d => d.Status == true) // Chỉ tính toán cho trạng thái = true
                .Sum(d => d.TongSoKMThucTe);

            // Only the fuel types "A95" and "A92" are totalled. Trips with any other type appear
            // in rows but in neither fuel total.
            double? tongXangKhongChi = thongKe
                .Where(d => d.LoaiNhienLieu == "A95" && d.Status == true) // Chỉ tính toán cho trạng thái = true
                .Sum(d => d.NhienLieuSuDungThucTe);

            double? tongXangChi = thongKe
                .Where(d => d.LoaiNhienLieu == "A92" && d.Status == true) // Chỉ tính toán cho trạng thái = true
                .Sum(d => d.NhienLieuSuDungThucTe);


            // Tạo file Excel
            using (var package = new ExcelPackage())
            {
                var worksheet = package.Workbook.Worksheets.Add("Thong Ke");

                // Cấu hình font Times New Roman size 13 cho toàn bộ bảng
                worksheet.Cells.Style.Font.Name = "Times New Roman";
                worksheet.Cells.Style.Font.Size = 13;

                // Thêm tiêu đề cơ quan (bên trái)
                worksheet.Cells[1, 1, 1, 4].Merge = true; // Gộp ô (1, 1) đến (1, 4)
                worksheet.Cells[1, 1].Value = "UBND TỈNH ZENLAZO";
                worksheet.Cells[1, 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                worksheet.Cells[2, 1, 2, 4].Merge = true; // Gộp ô (2, 1) đến (2, 4)
                worksheet.Cells[2, 1].Value = "SỞ THÔNG TIN VÀ TRUYỀN THÔNG";
                worksheet.Cells[2, 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                worksheet.Cells[2, 1].Style.Font.Bold = true;

                // Thêm tiêu đề cơ quan (bên phải)
                worksheet.Cells[1, 5, 1, 7].Merge = true; // Gộp ô (1, 5) đến (1, 7)
                worksheet.Cells[1, 5].Value = "CỘNG HÒA XÃ HỘI CHỦ NGHĨA VIỆT NAM";
                worksheet.Cells[1, 5].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                worksheet.Cells[1, 5].Style.Font.Bold = true;

                worksheet.Cells[2, 5, 2, 7].Merge = true;
                worksheet.Cells[2, 5].Value = "Độc lập - Tự do - Hạnh phúc";
                worksheet.Cells[2, 5].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                worksheet.Cells[2, 5].Style.Font.Bold = true;

                // Tiêu đề tổng hợp sử dụng nhiên liệu
                worksheet.Cells[4, 1, 4, 7].Merge = true;
                worksheet.Cells[4, 1].Value = "TỔNG HỢP SỬ DỤNG NHIÊN LIỆU";
                worksheet.Cells[4, 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                worksheet.Cells[4, 1].Style.Font.Bold = true;

                // Thời gian tháng/năm
                worksheet.Cells[5, 1, 5, 7].Merge = true;
                // With no month chosen, the title and the file name are left with empty gaps.
                worksheet.Cells[5, 1].Value = $"Tháng {month} năm {year}";
                worksheet.Cells[5, 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                worksheet.Cells[5, 1].Style.Font.Bold = true;
                worksheet.Cells[5, 1].Style.Font.Italic = true;

                // Tiêu đề bảng
                worksheet.Cells[6, 1].Value = "STT";
                worksheet.Cells[6, 2].Value = "Biển số xe";
                worksheet.Cells[6, 3].Value = "Số km thực tế";
                worksheet.Cells[6, 4].Value = "Nhiên liệu đã sử dụng thực tế";
                worksheet.Cells[6, 5].Value = "Loại nhiên liệu";
                worksheet.Cells[6, 6].Value = "Họ tên người dùng xe";
                worksheet.Cells[6, 7].Value = "Họ tên người lái xe";
                // Cấu hình tiêu đề bảng
                using (var headerRange = worksheet.Cells[6, 1, 6, 7])
                {
                    headerRange.Style.Font.Bold = true;
                    headerRange.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                }

                // Thêm dữ liệu
                var row = 7;
                var stt = 1;
                foreach (var item in thongKe)
                {
                    // Thêm STT
                    worksheet.Cells[row, 1].Value = stt;
                    worksheet.Cells[row, 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                    // Thêm các dữ liệu khác
                    worksheet.Cells[row, 2].Value = item.TenBienKiemSoat;
                    worksheet.Cells[row, 3].Value = item.TongSoKMThucTe ?? 0;
                    worksheet.Cells[row, 4].Value = item.NhienLieuSuDungThucTe ?? 0;
                    worksheet.Cells[row, 5].Value = item.LoaiNhienLieu;
                    worksheet.Cells[row, 6].Value = item.HoTenNguoiDungXe;
                    worksheet.Cells[row, 7].Value = item.HoTenLaiXe;

                    // Canh trái từng ô dữ liệu
                    for (int col = 2; col <= 7; col++)
                    {
                        worksheet.Cells[row, col].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                    }

                    row++;
                    stt++;
                }

                // Thêm tổng km và tổng nhiên liệu
                worksheet.Cells[row, 1, row, 3].Merge = true;
                worksheet.Cells[row, 1].Value = "Tổng số km đã đi:";
                worksheet.Cells[row, 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                worksheet.Cells[row, 1].Style.Font.Bold = true;
                worksheet.Cells[row, 4].Value = tongKm; // Tổng km
                worksheet.Cells[row, 4].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                worksheet.Cells[row, 4].Style.Font.Bold = true;
                row++;

                worksheet.Cells[row, 1, row, 3].Merge = true;
                worksheet.Cells[row, 1].Value = "Tổng xăng A95 đã sử dụng (lít):";
                worksheet.Cells[row, 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                worksheet.Cells[row, 1].Style.Font.Bold = true;
                worksheet.Cells[row, 4].Value = tongXangKhongChi; // Tổng nhiên liệu
                worksheet.Cells[row, 4].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                worksheet.Cells[row, 4].Style.Font.Bold = true;
                row++;

                worksheet.Cells[row, 1, row, 3].Merge = true;
                worksheet.Cells[row, 1].Value = "Tổng xăng A92 đã sử dụng (lít):";
                worksheet.Cells[row, 1].Style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                worksheet.Cells[row, 1].Style.Font.Bold = true;
                worksheet.Cells[row, 4].Value = tongXangChi; // Tổng nhiên liệu
                worksheet.Cells[row, 4].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                worksheet.Cells[row, 4].Style.Font.Bold = true;

                // Ngày tạo (ví dụ: dòng dưới của bảng)
                row++;
                worksheet.Cells[row, 5, row, 7].Merge = true;
                worksheet.Cells[row, 5].Value = DateTime.Now.ToString("'ZenlaZo ngày,' dd 'tháng' MM 'năm' yyyy");
                worksheet.Cells[row, 5].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                // Chức danh người ký
                row++;
                worksheet.Cells[row, 5, row, 7].Merge = true;
                worksheet.Cells[row, 5].Value = "PHÓ CHÁNH VĂN PHÒNG - THANH TRA";
                worksheet.Cells[row, 5].Style.Font.Bold = true;
                worksheet.Cells[row, 5].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                // Họ tên người ký
                row++;
                worksheet.Cells[row, 5, row, 7].Merge = true;
                worksheet.Cells[row, 5].Value = "Trần Văn Bình";
                worksheet.Cells[row, 5].Style.Font.Bold = true;
                worksheet.Cells[row, 5].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                // Cấu hình bảng
                using (var tableRange = worksheet.Cells[row - 2, 1, row, 2])
                {
                    tableRange.Style.Font.Bold = true;
                }

                // Tự động điều chỉnh kích thước cột
                worksheet.Cells.AutoFitColumns();

                // Xuất file
                var stream = new MemoryStream();
                package.SaveAs(stream);
                stream.Position = 0;

                // Đặt tên file cho tài liệu
                string fileName = $"Thống kê_{month}_{year}.xlsx";

                // The stream is returned unread from position 0. FileStreamResult disposes it
                // after writing.
                return File(stream, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", fileName);
            }
        }
        /// <summary>
        /// Returns the finished trip of the same vehicle whose return date lies before ngayDi and
        /// is nearest to it, which is the latest earlier return. It returns null when there is
        /// none.
        /// </summary>
        public Tuple<double?, double?, double?, double?> GetCapGanNhat(string bienKiemSoatID, DateTime? ngayDi)
        {
            var ketQua = db.LenhDieuXes
                .Where(l => l.Xe.BienKiemSoatID == bienKiemSoatID && l.Status == true && ngayDi.Value > l.NgayVe.Value)
                .ToList(); // Lấy ra danh sách trước khi thực hiện OrderBy

            // The closest date wins. On equal dates the highest ID wins, so the result does not
            // depend on database order.
            var capGanNhat = ketQua
                .Where(l => l.NgayVe.HasValue) // Kiểm tra NgayVe có giá trị hay chưa
                .OrderBy(l => Math.Abs((l.NgayVe.Value - ngayDi.Value).TotalDays)) // So sánh NgayVe với ngayDi
                .ThenByDescending(l => l.ID) // Sắp xếp thêm theo ID lớn nhất để đảm bảo sự ổn định
                .FirstOrDefault(); // Lấy ra giá trị đầu tiên

            if (capGanNhat != null)
            {
                // Tuple order: allocated fuel, actual km, actual fuel used, remaining fuel. The
                // callers read it by position.
                return Tuple.Create(capGanNhat.NhienLieuDaCap, capGanNhat.TongSoKMThucTe, capGanNhat.NhienLieuSuDungThucTe, capGanNhat.NhienLieuConLai);
            }
            return null;
        }

        /// <summary>
        /// Spells out the value with one decimal. It rounds first, so 25.26 becomes 25.3, "hai
        /// mươi năm phẩy ba lít".
        /// </summary>
        public string NumberToWords(float number)
        {
            if (number == 0) return "không lít";

            string[] ones = { "", "một", "hai", "ba", "bốn", "năm", "sáu", "bảy", "tám", "chín" };
            string[] tens = { "", "", "hai mươi", "ba mươi", "bốn mươi", "năm mươi", "sáu mươi", "bảy mươi", "tám mươi", "chín mươi" };
            // Conversion to decimal before rounding keeps the tenths digit exact when it is split
            // off below.
            decimal numberRounded = Math.Round((decimal)number, 1);
            int wholeNumber = (int)numberRounded;
            int decimalPart = (int)((numberRounded - wholeNumber) * 10);

            string words = "";
            if (wholeNumber >= 1000)
            {
                // Hàng nghìn đọc bằng chính hàm này; sau đó hàng trăm luôn được đọc, ví dụ 1005 là
                // "một nghìn không trăm lẻ năm".
                words = NumberToWords(wholeNumber / 1000).Replace(" lít", "") + " nghìn";
                wholeNumber %= 1000;
            }
            if (wholeNumber >= 100 || (words != "" && wholeNumber > 0))
            {
                // Hàng trăm, ví dụ 105 là "một trăm lẻ năm", 120 là "một trăm hai mươi".
                if (words != "") words += " ";
                words += (wholeNumber >= 100 ? ones[wholeNumber / 100] : "không") + " trăm";
                if (wholeNumber % 100 > 0 && wholeNumber % 100 < 10) words += " lẻ";
                wholeNumber %= 100;
            }
            if (wholeNumber > 0)
            {
                if (words != "") words += " ";
                if (wholeNumber < 10)
                    words += ones[wholeNumber];
                else if (wholeNumber < 20)
                    words += "mười " + ones[wholeNumber % 10];
                else
                {
                    words += tens[wholeNumber / 10] + (wholeNumber % 10 > 0 ? " " + ones[wholeNumber % 10] : "");
                }
            }
            else if (words == "")
            {
                // A value under one with a decimal reads as "không phẩy ...". For example, 0.5
                // gives "không phẩy năm lít".
                words = "không";
            }

            if (decimalPart > 0)
            {
                words += " phẩy " + ones[decimalPart];
            }

            return words + " lít";
        }

        [HttpPost]
        public ActionResult CapNhienLieuvaLenhDieuXe(word model)
        {
            // Đường dẫn đến tài liệu Word mẫu
            string templatePath = Server.MapPath("~/App_Data/temp4.docx");

            // Tạo đường dẫn tạm thời cho tài liệu đã chỉnh sửa
            string tempFilePath = Path.GetTempFileName();
            System.IO.File.Copy(templatePath, tempFilePath, true);

            using (WordprocessingDocument wordDoc = WordprocessingDocument.Open(tempFilePath, true))
            {
                Body body = wordDoc.MainDocumentPart.Document.Body;

                // Thay thế các trường trong tài liệu với giá trị từ model
                ReplaceText(body, "$LaiXe", model.HoTenLaiXe ?? "");
                ReplaceText(body, "$TenBienKiemSoat", model.Xe ?? "");
                ReplaceText(body, "$NguoiDungXe", model.HoTenNguoiDungXe ?? "");
                ReplaceText(body, "$DiaDiemCongTac", model.DiaDiemCongTac ?? "");
                ReplaceText(body, "$Sokmdadi", model.TongSoKMDaDi.HasValue ? model.TongSoKMDaDi.Value.ToString("0.##") : "");
                ReplaceText(body, "$NoiDungCongViec", model.NoiDungCongViec ?? "");
                ReplaceText(body, "$DinhMuc", model.DinhMuc100km.HasValue ? model.DinhMuc100km.Value.ToString() : "");
                // Lấy thông tin trước đó từ hàm GetCapGanNhat
                var thongTinTruocDo = GetCapGanNhat(model.BienKiemSoatID, model.NgayDi);
                if (thongTinTruocDo != null)
                {
                    double? nhienLieuDaCapTruoc = thongTinTruocDo.Item1;
                    double? soKmDaDi = thongTinTruocDo.Item2;
                    double? nhienLieuSuDung = thongTinTruocDo.Item3;
                    double? nhienLieuConLai = thongTinTruocDo.Item4;

                    ReplaceText(body, "$NLcaplangannhat", nhienLieuDaCapTruoc.HasValue ? nhienLieuDaCapTruoc.Value.ToString() : "");
                    // "0.#" keeps one decimal here, matching the rounding done in Edit.
                    ReplaceText(body, "$SoKmDaDiLanTruoc", soKmDaDi.HasValue ? soKmDaDi.Value.ToString("0.#") : "");
                    ReplaceText(body, "$SoXangDaSuDungLanTruoc", nhienLieuSuDung.HasValue ? nhienLieuSuDung.Value.ToString("0.#") : "");
                    ReplaceText(body, "$SoXangConLai", nhienLieuConLai.HasValue ? nhienLieuConLai.Value.ToString("0.#") : "");
                }
                else
                {
                    // Nếu không có dữ liệu trước đó, thay thế bằng giá trị trống
                    ReplaceText(body, "$NLcaplangannhat", "");
                    ReplaceText(body, "$SoKmDaDiLanTruoc", "");
                    ReplaceText(body, "$SoXangDaSuDungLanTruoc", "");
                    ReplaceText(body, "$SoXangConLai", "");
                }
                ReplaceText(body, "$NhienLieuDaCap", model.NhienLieuDaCap.HasValue ? model.NhienLieuDaCap.Value.ToString() : "");
                ReplaceText(body, "$LoaiNhienLieu", model.LoaiNhienLieu ?? "");
                // The amount in words comes from NumberToWords.
                string vietbangchu = model.NhienLieuDaCap.HasValue ? NumberToWords((float)model.NhienLieuDaCap.Value) : "không";
                ReplaceText(body, "$Vietbangchu", vietbangchu);
                ReplaceText(body, "$currentdate", DateTime.Now.ToString("'ZenlaZo, ngày' dd 'tháng' MM 'năm' yyyy"));
                // Lưu các thay đổi vào tài liệu
                wordDoc.MainDocumentPart.Document.Save();
            }

            byte[] fileContent;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (FileStream fileStream = new FileStream(tempFilePath, FileMode.Open, FileAccess.Read))
                {
                    fileStream.CopyTo(memoryStream);
                }
                fileContent = memoryStream.ToArray();
            }

            // Xóa file tạm
            System.IO.File.Delete(tempFilePath);

            // Đặt tên file cho tài liệu đã chỉnh sửa
            string fileName = $"Lệnh điều xe và cấp nhiên liệu.docx";

            return File(fileContent, "application/vnd.openxmlformats-officedocument.wordprocessingml.document", fileName);
        }
    }
}
