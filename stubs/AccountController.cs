// Bản thay thế (stand-in) cho dịch vụ đăng nhập: kiểm tra tên và mật khẩu với người dùng cục bộ khai trong
// Web.config (<credentials>) rồi đặt cookie xác thực Forms. Trang của nó: src/Views/Account/Login.cshtml.
using System.Web.Mvc;
using System.Web.Security;

namespace Quanlixe.Stubs
{
    public class AccountController : Controller
    {
        public ActionResult Login(string returnUrl)
        {
            ViewBag.ReturnUrl = returnUrl;
            return View();
        }

        [HttpPost]
        public ActionResult Login(string userName, string password, string returnUrl)
        {
            if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password) && FormsAuthentication.Authenticate(userName, password))
            {
                FormsAuthentication.SetAuthCookie(userName, false);
                return Url.IsLocalUrl(returnUrl) ? (ActionResult)Redirect(returnUrl) : RedirectToAction("Index", "LenhDieuXes");
            }
            ViewBag.ReturnUrl = returnUrl;
            ViewBag.Loi = "Sai tên đăng nhập hoặc mật khẩu.";
            return View();
        }
    }
}
