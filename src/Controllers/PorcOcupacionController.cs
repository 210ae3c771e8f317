/*
 * Exposes six Basic-authenticated endpoints under api/porcentajeOcupacion: four POST and two GET.
 * Each action creates a new CensoCamas and passes it the bound request parameter (if any) plus the
 * caller's user name, then returns that object's result as the response. The user name is read
 * from User.Identity.Name, which the BasicAuthentication filter sets before the action runs.
 * Exceptions are rethrown unchanged, so failures surface through Web API's normal error handling.
 */
using System;
using System.Web.Http;
using DRABETRO.PorcOcupacion.Comunes;
using DRABETRO.PorcOcupacion.Rn;
using DRABETRO.PorcOcupacion.Data;


using System.Security.Principal;
using System.Web;
using System.Net.Http;


namespace WebApiPorcOcupacion.Controllers
{
    /// <summary>
    /// Every action relies on the BasicAuthentication filter succeeding first; on failure the
    /// filter sets a 401 response and the action never runs.
    /// </summary>
    public class PorcOcupacionController : ApiController
    {
        [HttpPost]
        [Route("api/porcentajeOcupacion/insertarCenso")]
        [BasicAuthentication]
        public dataResponseCensoCamas InsertarCensoCama([FromBody] dataCensoCamasMaestro censoCamas)
        {
            CensoCamas _oCenso = null;

            try
            {
                _oCenso = new CensoCamas();
                // The body is bound into dataCensoCamasMaestro by [FromBody], and the name comes
                // from the principal set in BasicAuthenticationAttribute.OnAuthorization.
                return _oCenso.InsertarCensoCamas(censoCamas, User.Identity.Name);
            }
            catch (Exception ex)
            {                
                // A bare throw rethrows with the original stack trace intact, so this catch adds
                // no handling of its own.
                throw;
            }
            finally
            {
                // The finally runs after the return value is computed, so clearing the local only
                // drops this method's reference to the object.
                if (_oCenso != null)
                {
                    _oCenso = null;
                }
            }
        }

        [HttpPost]
        [Route("api/porcentajeOcupacion/consultarCenso")]
        [BasicAuthentication]
        public dataResponseCensoCamas ConsultarCensoCamasIPS([FromBody] dataQueryParams paramConsulta)
        {
            CensoCamas _CensoCamas = null;

            try
            {
                _CensoCamas = new CensoCamas();

                // Same input type as the Top queries below, but this call returns a
                // dataResponseCensoCamas rather than a MensajesRetornar.
                return _CensoCamas.ConsultarCensoCamasIPS(paramConsulta, User.Identity.Name);
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (_CensoCamas != null)
                {
                    _CensoCamas = null;
                }
            }
        }

        [Route("api/porcentajeOcupacion/consultarIpsMasDispGrCamas")]        
        [BasicAuthentication]
        [HttpPost]
        public MensajesRetornar ConsultarTopIpsMasDispGrupoCamas(dataQueryParams paramConsulta)
        {
            CensoCamas _CensoCamas = null;

            try
            {                
                _CensoCamas = new CensoCamas();                
                return _CensoCamas.ConsultarTopIpsMasDispGrupoCamas(paramConsulta, User.Identity.Name);
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (_CensoCamas != null)
                {
                    _CensoCamas = null;
                }
            }
        }

        [Route("api/porcentajeOcupacion/consultarIpsMenosDispGrCamas")]        
        [BasicAuthentication]
        [HttpPost]
        public MensajesRetornar ConsultarTopIpsMenosDispGrupoCamas(dataQueryParams paramConsulta)
        {
            CensoCamas _CensoCamas = null;

            try
            {
                _CensoCamas = new CensoCamas();
                // Mirrors the "Mas" action above with the same parameters, calling the "Menos"
                // variant on CensoCamas.
                return _CensoCamas.ConsultarTopIpsMenosDispGrupoCamas(paramConsulta, User.Identity.Name);
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (_CensoCamas != null)
                {
                    _CensoCamas = null;
                }
            }
        }


        [Route("api/porcentajeOcupacion/consultarCamasUciCtrl")]        
        [BasicAuthentication]
        [HttpGet]
        public MensajesRetornar ConsultarCamasUciCtrl_DB_DUES()
        {
            CensoCamas _CensoCamas = null;

            try
            {
                _CensoCamas = new CensoCamas();
                return _CensoCamas.ConsultarCamasUciCtrl_DB_DUES(User.Identity.Name);
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (_CensoCamas != null)
                {
                    _CensoCamas = null;
                }
            }
        }


        [Route("api/porcentajeOcupacion/consultarCamasUciGral")]        
        [BasicAuthentication]
        [HttpGet]
        public MensajesRetornar ConsultarCamasUciGrl_DB_DUES()
        {
            CensoCamas _CensoCamas = null;

            try
            {
                _CensoCamas = new CensoCamas();
                return _CensoCamas.ConsultarCamasUciGrl_DB_DUES(User.Identity.Name);
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                if (_CensoCamas != null)
                {
                    _CensoCamas = null;
                }
            }
        }
    }
}
