/*
 * Enables attribute routing, which the controller's [Route] attributes require, and also registers
 * a conventional api/{controller}/{id} route with an optional id.
 */
using System.Web;
using System.Web.Http;

namespace WebApiPorcOcupacion
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Rutas de API con atributos
            config.MapHttpAttributeRoutes();

            // Ruta predeterminada
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = System.Web.Http.RouteParameter.Optional }
            );
        }
    }
}
