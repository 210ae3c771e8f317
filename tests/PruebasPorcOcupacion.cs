/*
 * The static constructor deletes and rebuilds the test database from a schema script plus one app
 * user. It then points an HttpClient at an in-process HttpServer configured by the program's
 * WebApiConfig, so requests never touch the network. Tests call the API through Pedir or Json and
 * seed or read tables directly through Ejecutar. All tests share one database. They use distinct
 * IPS codes or compare row counts before and after, so rows from other tests do not upset them.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web.Http;
using Mono.Data.Sqlite;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WebApiPorcOcupacion.Tests
{
    /// <summary>
    /// Sends requests through the program's own Web API configuration to a fresh test database.
    /// </summary>
    public class PruebasPorcOcupacion
    {
        /// <summary>
        /// These are the user and key joined for the Basic header; the key itself contains a colon,
        /// matching the user row inserted below.
        /// </summary>
        private const string credenciales = "ips:cla:ve";
        private static readonly string archivo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Pruebas.db");
        private static readonly HttpClient cliente;

        static PruebasPorcOcupacion()
        {
            // File.Delete does not throw when the file is missing, so every run starts from an
            // empty database.
            File.Delete(archivo);
            Ejecutar(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PorcOcupacion.sql")) + "INSERT INTO UsuariosApp VALUES ('ips', 'cla:ve');");
            var config = new HttpConfiguration();
            WebApiConfig.Register(config);
            cliente = new HttpClient(new HttpServer(config));
        }

        [Fact]
        public void AutenticacionSinHeaderSeRegistraYClaveErradaNo()
        {
            // The count is taken first so the assertions check only the change this test causes.
            var filas = (long)Ejecutar("SELECT COUNT(*) FROM BitacoraAutenticacion");
            // A request with no header gets 401 and adds one log row. The wrong key below also
            // gets 401 but leaves the count unchanged.
            Assert.Equal(HttpStatusCode.Unauthorized, Pedir("consultarCamasUciGral", null, null).StatusCode);
            Assert.Equal(filas + 1, Ejecutar("SELECT COUNT(*) FROM BitacoraAutenticacion"));
            Assert.Equal(HttpStatusCode.Unauthorized, Pedir("consultarCamasUciGral", null, "ips:cla").StatusCode);
            Assert.Equal(filas + 1, Ejecutar("SELECT COUNT(*) FROM BitacoraAutenticacion"));
        }

        [Fact]
        public void CensoSeGuardaYSeConsultaCompletoDelMasAntiguo()
        {
            // The later-dated census is inserted first. The query orders by date, so the earlier
            // census (one group) comes back first and the result gives detail counts 1 and 2.
            // censos[1].detalle[1] is GEN, with 45 occupied.
            Insertar("C1", "2026-12-01", Grupo("UCI", 10, 4) + "," + Grupo("GEN", 50, 45));
            Insertar("C1", "2026-11-01", Grupo("UCI", 10, 9));
            // The stored user is the name taken from the authenticated request.
            Assert.Equal("ips", Ejecutar("SELECT Usuario FROM CensoCamasMaestro WHERE CodigoIps = 'C1' LIMIT 1"));

            var censos = Json("consultarCenso", "{'codigoIps':'C1'}")["censos"];
            Assert.Equal(new[] { 1, 2 }, censos.Select(c => c["detalle"].Count()));
            Assert.Equal(45, (int)censos[1]["detalle"][1]["camasOcupadas"]);
            // An unknown IPS still answers with a success status, because Json would throw
            // otherwise; only exitoso is false.
            Assert.False((bool)Json("consultarCenso", "{'codigoIps':'SIN'}")["exitoso"]);
        }

        [Fact]
        public void CensoSinIpsOSinDetalleNoSeGuarda()
        {
            var censos = Ejecutar("SELECT COUNT(*) FROM CensoCamasMaestro");
            // The first body lacks codigoIps and the second has an empty detail list. Both are
            // rejected, and the header count stays the same.
            Assert.False((bool)Json("insertarCenso", "{'fechaCenso':'2026-12-01','detalle':[{'grupoCamas':'UCI'}]}")["exitoso"]);
            Assert.False((bool)Json("insertarCenso", "{'codigoIps':'V1','fechaCenso':'2026-12-01','detalle':[]}")["exitoso"]);
            Assert.Equal(censos, Ejecutar("SELECT COUNT(*) FROM CensoCamasMaestro"));
        }

        [Fact]
        public void TopsTomanElUltimoCensoDeCadaIpsEnOrdenYCantidad()
        {
            // Trace: T1's latest census has only OTRO, so T1 is left out. T2 has 20 - 5 = 15
            // available. T3's latest census by date is the one inserted first, with 10 - 8 = 2.
            // Descending gives T2 then T3, and ascending with cantidad 1 gives T3.
            Insertar("T1", "2026-10-01", Grupo("TOP", 10, 1));
            Insertar("T1", "2026-10-02", Grupo("OTRO", 10, 1));
            Insertar("T2", "2026-10-01", Grupo("TOP", 20, 5));
            Insertar("T3", "2026-10-02", Grupo("TOP", 10, 8));
            Insertar("T3", "2026-10-01", Grupo("TOP", 10, 0));

            var mas = Json("consultarIpsMasDispGrCamas", "{'grupoCamas':'TOP','cantidad':5}")["datos"];
            Assert.Equal(new[] { "T2", "T3" }, mas.Select(f => (string)f["CodigoIps"]));
            var menos = Json("consultarIpsMenosDispGrCamas", "{'grupoCamas':'TOP','cantidad':1}")["datos"];
            Assert.Equal(new[] { "T3" }, menos.Select(f => (string)f["CodigoIps"]));
        }

        [Fact]
        public void CamasUciControladasYGenerales()
        {
            // The values assume the column order code, name, controlled, installed, occupied. U1
            // has 3 installed and 1 occupied, which gives 2 available and 33.33 percent; the
            // general query returns both rows.
            Ejecutar("INSERT INTO CamasUci VALUES ('U1', 'Hospital U1', 1, 3, 1), ('U2', 'Clinica U2', 0, 4, 4)");
            var controladas = Json("consultarCamasUciCtrl")["datos"];
            Assert.Equal("U1", (string)controladas.Single()["CodigoIps"]);
            Assert.Equal(2, (int)controladas[0]["CamasDisponibles"]);
            Assert.Equal(33.33, (double)controladas[0]["PorcentajeOcupacion"]);
            Assert.Equal(2, Json("consultarCamasUciGral")["datos"].Count());
        }

        /// <summary>
        /// Values are placed in the JSON text unescaped, so arguments must not contain quotes.
        /// </summary>
        private static string Grupo(string grupoCamas, int camasInstaladas, int camasOcupadas)
        {
            return "{'grupoCamas':'" + grupoCamas + "','camasInstaladas':" + camasInstaladas + ",'camasOcupadas':" + camasOcupadas + "}";
        }

        private static void Insertar(string codigoIps, string fechaCenso, string detalle)
        {
            Assert.True((bool)Json("insertarCenso", "{'codigoIps':'" + codigoIps + "','fechaCenso':'" + fechaCenso + "','detalle':[" + detalle + "]}")["exitoso"]);
        }

        private static JObject Json(string ruta, string cuerpo = null)
        {
            // EnsureSuccessStatusCode throws on any non-success status, failing the test at this
            // point; .Result blocks until the body has been read.
            return JObject.Parse(Pedir(ruta, cuerpo, credenciales).EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result);
        }

        private static HttpResponseMessage Pedir(string ruta, string cuerpo, string usuarioClave)
        {
            // A null body sends a GET; any other body is sent as a POST with JSON content.
            var pedido = new HttpRequestMessage(cuerpo == null ? HttpMethod.Get : HttpMethod.Post, "http://localhost/api/porcentajeOcupacion/" + ruta);
            pedido.Content = cuerpo == null ? null : new StringContent(cuerpo, Encoding.UTF8, "application/json");
            // The header is Base64 of the UTF-8 bytes of "user:key". A null argument leaves the
            // request without an Authorization header.
            pedido.Headers.Authorization = usuarioClave == null ? null : new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(usuarioClave)));
            return cliente.SendAsync(pedido).Result;
        }

        private static object Ejecutar(string sql)
        {
            // Opens a separate connection to the test file on each call. It returns the first
            // column of the first row, which is a long for COUNT queries.
            using (var cn = new SqliteConnection("Data Source=" + archivo))
            using (var cmd = new SqliteCommand(sql, cn))
            {
                cn.Open();
                return cmd.ExecuteScalar();
            }
        }
    }
}
