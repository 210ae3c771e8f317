/*
 * At application start, runs WebApiConfig.Register so that the attribute routes and default route
 * are active.
 */
using System.Web;
using System.Web.Http;

namespace WebApiPorcOcupacion
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);
        }
    }
}
