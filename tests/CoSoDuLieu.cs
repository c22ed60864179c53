/*
 * Gives each test instance its own empty database. The constructor creates a temporary folder,
 * points the AppDomain's DataDirectory at it and runs the schema script through a new context, and
 * Dispose deletes the folder. Parallel runs are switched off for the whole assembly because
 * DataDirectory is one process-wide setting that every test overwrites. The helpers insert and
 * read orders through separate short-lived contexts and build a LenhDieuXesController whose
 * HttpContext resolves ~/App_Data/ paths to the source folder.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Quanlixe.Controllers;
using Quanlixe.Models;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Quanlixe.Tests
{
    /// <summary>
    /// Mỗi test có một cơ sở dữ liệu mới tạo từ src/App_Data/quanlixe.sql trong thư mục tạm làm DataDirectory.
    /// </summary>
    public abstract class CoSoDuLieu : IDisposable
    {
        protected static readonly string AppData = TimAppData();
        private readonly string thuMuc = Path.Combine(Path.GetTempPath(), "quanlixe-test-" + Guid.NewGuid().ToString("N"));
        protected readonly DateTime homNay = DateTime.Now.Date;

        protected CoSoDuLieu()
        {
            Directory.CreateDirectory(thuMuc);
            // This must happen before any context is created in the test, or that context would
            // open the previous test's folder.
            AppDomain.CurrentDomain.SetData("DataDirectory", thuMuc);
            using (var db = new quanlixeEntities())
            {
                // The whole script file is sent as a single command.
                db.Database.ExecuteSqlCommand(File.ReadAllText(Path.Combine(AppData, "quanlixe.sql")));
            }
        }

        public void Dispose()
        {
            // The delete is recursive, so it removes the database file and anything else written
            // into the folder.
            Directory.Delete(thuMuc, true);
        }

        private static string TimAppData()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "src", "App_Data"))) dir = dir.Parent;
            return Path.Combine(dir.FullName, "src", "App_Data");
        }

        /// <summary>
        /// Every order gets TongSoKMDaDi 100, NhienLieuDaCap 8 and ChucVuID 1. LoaiNhienLieu is A92
        /// only for 77A-045.67 and A95 for any other plate.
        /// </summary>
        protected static LenhDieuXe Lenh(int id, string xe, DateTime ngayDi, DateTime ngayVe, bool status, double? kmThucTe = null, double? nhienLieuThucTe = null, int nguoiDung = 1, int laiXe = 1)
        {
            return new LenhDieuXe
            {
                ID = id, BienKiemSoatID = xe, LaiXeID = laiXe, HoTenNguoiDungXeID = nguoiDung, ChucVuID = 1,
                NgayDi = ngayDi, NgayVe = ngayVe, Status = status, TongSoKMDaDi = 100, NhienLieuDaCap = 8,
                TongSoKMThucTe = kmThucTe, NhienLieuSuDungThucTe = nhienLieuThucTe,
                LoaiNhienLieu = xe == "77A-045.67" ? "A92" : "A95",
            };
        }

        /// <summary>
        /// Inserts straight through EF, skipping the controller's checks and calculations, so a
        /// test can seed any Status or dates it needs.
        /// </summary>
        protected static void Them(params LenhDieuXe[] lenh)
        {
            using (var db = new quanlixeEntities())
            {
                db.LenhDieuXes.AddRange(lenh);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Uses a fresh context, so the result reflects what was saved rather than an entity cached
        /// by an earlier context. A missing id gives null.
        /// </summary>
        protected static LenhDieuXe Doc(int id)
        {
            using (var db = new quanlixeEntities())
            {
                return db.LenhDieuXes.Find(id);
            }
        }

        /// <summary>
        /// Controller như ứng dụng dựng nó, với một HttpContext mà Server.MapPath trỏ ~/App_Data/ về src/App_Data/.
        /// </summary>
        protected static LenhDieuXesController Controller()
        {
            var controller = new LenhDieuXesController();
            controller.ControllerContext = new ControllerContext(new NguCanhHttp(), new RouteData(), controller);
            return controller;
        }

        private class MayChu : HttpServerUtilityBase
        {
            /// <summary>
            /// Drops as many leading characters as ~/App_Data/ has, so ~/App_Data/a.docx maps to
            /// src/App_Data/a.docx.
            /// </summary>
            public override string MapPath(string path) => Path.Combine(AppData, path.Substring("~/App_Data/".Length));
        }

        protected class NguCanhHttp : HttpContextBase
        {
            private readonly HttpServerUtilityBase server = new MayChu();
            public override HttpServerUtilityBase Server => server;
            /// <summary>
            /// An empty name gives an identity whose IsAuthenticated is false. That is what makes
            /// the Authorize check in IndexTests fail.
            /// </summary>
            public override IPrincipal User { get; set; } = new GenericPrincipal(new GenericIdentity(""), new string[0]);
            /// <summary>
            /// HttpContextBase's own members throw NotImplementedException, so each member the
            /// controller touches needs a real override here.
            /// </summary>
            public override System.Collections.IDictionary Items { get; } = new System.Collections.Hashtable();
        }
    }
}
