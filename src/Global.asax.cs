/*
 * Sets up URL routing when the application starts: requests for .axd handlers bypass MVC, and all
 * other paths map to a controller, an action and an optional id.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace Quanlixe
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            RouteTable.Routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            // Trang gốc mở danh sách lệnh điều xe
            RouteTable.Routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "LenhDieuXes", action = "Index", id = UrlParameter.Optional });
        }
    }
}
