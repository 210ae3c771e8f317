/*
 * Implements HTTP Basic authentication as a Web API authorization filter. It decodes the
 * Authorization header's Base64 parameter, splits it into user and password, and checks them
 * through Utilidades.ValidarCredencialesApp. On success, the user becomes the principal that
 * controllers read as User.Identity.Name. On any failure, it sets a 401 response, which stops the
 * action from running.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Web;
using System.Web.Http.Filters;
using System.Security.Principal;
using System.Reflection;

namespace WebApiPorcOcupacion
{
    public class BasicAuthenticationAttribute : AuthorizationFilterAttribute
    {
        public override void OnAuthorization(System.Web.Http.Controllers.HttpActionContext actionContext)
        {
            try
            {
                if (actionContext.Request.Headers.Authorization != null)
                {
                    // For a header "Basic <token>", Parameter is "<token>"; the scheme word itself
                    // is not examined.
                    var encodecredenciales = actionContext.Request.Headers.Authorization.Parameter;
                    //Decodificar credenciales de usuario y contraseña
                    var decodecredenciales = Encoding.UTF8.GetString(Convert.FromBase64String(encodecredenciales));
                    // A limit of 2 keeps any extra colons in the password; for example, "u:a:b"
                    // gives user "u" and password "a:b".
                    var vecDecodeCredenciales = decodecredenciales.Split(new[] { ':' }, 2);
                    var usuario = vecDecodeCredenciales[0];
                    var passw = vecDecodeCredenciales[1];
                    if (IsAuthorizedUser(usuario, passw))
                    {
                        // Passing null roles gives a principal with no roles, so any role check on
                        // it returns false.
                        var principal = new GenericPrincipal(new GenericIdentity(usuario), null);
                        // Both are set so code reading either the thread principal or the request
                        // context sees the same user.
                        Thread.CurrentPrincipal = principal;
                        actionContext.RequestContext.Principal = principal;
                    }
                    else
                    {
                        // Assigning Response in an authorization filter short-circuits the
                        // pipeline, so the controller action is skipped.
                        actionContext.Response = actionContext.Request.CreateResponse(HttpStatusCode.Unauthorized);
                    }
                }
                else
                {
                    DRABETRO.PorcOcupacion.Comunes.Utilidades.sqlInzSMSInsErrorBitacoraAutenticacion(MethodBase.GetCurrentMethod().Name, "No se envió un header llamado Authorization, por lo anterior no se puede validar el usuario. ", string.Empty, 0);
                    actionContext.Response = actionContext.Request.CreateResponse(HttpStatusCode.Unauthorized);
                }                
            }
            catch (Exception ex)
            {
                // Invalid Base64, a missing colon (index 1 out of range) or a failure inside
                // validation all land here and become a 401 after logging.
                DRABETRO.PorcOcupacion.Comunes.Utilidades.sqlInzSMSInsErrorBitacoraAutenticacion(MethodBase.GetCurrentMethod().Name, ex.Message, string.Empty, 0);
                actionContext.Response = actionContext.Request.CreateResponse(HttpStatusCode.Unauthorized);
            }            
        }

        private static bool IsAuthorizedUser(string Username, string Password)
        {
            try
            {
                // This is assigned before validation, so it holds the last attempted name even
                // when the credentials are rejected.
                Globales.userApp = Username;
                return DRABETRO.PorcOcupacion.Comunes.Utilidades.ValidarCredencialesApp(Username, Password);                
            }
            catch (Exception ex)
            {
                throw;
            }   
        }
    }

    /// <summary>
    /// This is a single static value for the whole process and is shared by every request.
    /// </summary>
    internal static class Globales
    {
        internal static string userApp = string.Empty;
    }     
}
