/*
 * Saves a bed census as one header row plus one row per bed group, all inside a single
 * transaction. It reads an IPS's censuses back by regrouping a flat joined result. The ranking and
 * UCI queries are built as commands without a connection and passed to Consultar, which opens the
 * named database and fills a DataTable. The top rankings look only at each IPS's most recent
 * census. The UCI queries read the DUES database instead of PorcOcupacion.
 */
using System.Collections.Generic;
using System.Data;
using DRABETRO.PorcOcupacion.Comunes;
using DRABETRO.PorcOcupacion.Data;
using Mono.Data.Sqlite;

namespace DRABETRO.PorcOcupacion.Rn
{
    /// <summary>
    /// Stores bed censuses and answers the occupancy and availability queries.
    /// </summary>
    public class CensoCamas
    {
        /// <summary>
        /// Shared column list. Available beds are installed minus occupied. The percentage uses
        /// 100.0 so the division is done in real numbers, then rounds to two decimals; for example,
        /// 3 installed and 1 occupied give 2 available and 33.33.
        /// </summary>
        private const string sqlDisponibilidad = "CamasInstaladas, CamasOcupadas, CamasInstaladas - CamasOcupadas AS CamasDisponibles, ROUND(100.0 * CamasOcupadas / CamasInstaladas, 2) AS PorcentajeOcupacion";

        public dataResponseCensoCamas InsertarCensoCamas(dataCensoCamasMaestro censo, string usuario)
        {
            // A null censo makes censo?.codigoIps null, so the request is rejected here instead of
            // throwing. Rejection returns before any connection is opened, so nothing is written.
            if (string.IsNullOrEmpty(censo?.codigoIps) || censo.detalle == null || censo.detalle.Count == 0)
            {
                return new dataResponseCensoCamas { exitoso = false, mensaje = "El censo debe traer codigoIps y al menos un grupo de camas en detalle." };
            }

            using (var cn = Utilidades.AbrirConexion("PorcOcupacion"))
            using (var tx = cn.BeginTransaction())
            {
                // The text runs two statements. ExecuteScalar returns the result of the second
                // one, the rowid just inserted, and every detail row then carries it as its census
                // id.
                var cmd = new SqliteCommand("INSERT INTO CensoCamasMaestro (CodigoIps, FechaCenso, Usuario) VALUES (@codigoIps, @fechaCenso, @usuario); SELECT last_insert_rowid();", cn, tx);
                cmd.Parameters.AddWithValue("@codigoIps", censo.codigoIps);
                cmd.Parameters.AddWithValue("@fechaCenso", censo.fechaCenso);
                cmd.Parameters.AddWithValue("@usuario", usuario);
                var idCenso = cmd.ExecuteScalar();

                foreach (var detalle in censo.detalle)
                {
                    // No column list is given, so the values fill the table's columns in their
                    // declared order: census id, group, installed, occupied.
                    cmd = new SqliteCommand("INSERT INTO CensoCamasDetalle VALUES (@idCenso, @grupoCamas, @camasInstaladas, @camasOcupadas)", cn, tx);
                    cmd.Parameters.AddWithValue("@idCenso", idCenso);
                    cmd.Parameters.AddWithValue("@grupoCamas", detalle.grupoCamas);
                    cmd.Parameters.AddWithValue("@camasInstaladas", detalle.camasInstaladas);
                    cmd.Parameters.AddWithValue("@camasOcupadas", detalle.camasOcupadas);
                    cmd.ExecuteNonQuery();
                }

                // Commit happens only after every detail row is in. If any insert throws, the
                // transaction is disposed uncommitted and the header row is rolled back with it.
                tx.Commit();
            }

            return new dataResponseCensoCamas { exitoso = true, mensaje = "Censo registrado." };
        }

        public dataResponseCensoCamas ConsultarCensoCamasIPS(dataQueryParams paramConsulta, string usuario)
        {
            var respuesta = new dataResponseCensoCamas { censos = new List<dataCensoCamasMaestro>() };

            using (var cn = Utilidades.AbrirConexion("PorcOcupacion"))
            using (var cmd = new SqliteCommand("SELECT IdCenso, CodigoIps, FechaCenso, GrupoCamas, CamasInstaladas, CamasOcupadas FROM CensoCamasMaestro JOIN CensoCamasDetalle USING (IdCenso) WHERE CodigoIps = @codigoIps ORDER BY FechaCenso, IdCenso", cn))
            {
                cmd.Parameters.AddWithValue("@codigoIps", paramConsulta.codigoIps);
                using (var rd = cmd.ExecuteReader())
                {
                    dataCensoCamasMaestro censo = null;
                    long idCenso = 0;
                    while (rd.Read())
                    {
                        // A new census starts whenever the id changes, and this relies on the
                        // ORDER BY keeping each census's rows next to each other. For example,
                        // rows with ids 5, 5, 7 become two censuses holding 2 groups and 1 group.
                        // Two censuses with the same date stay separate because they differ in id.
                        if (censo == null || rd.GetInt64(0) != idCenso)
                        {
                            idCenso = rd.GetInt64(0);
                            censo = new dataCensoCamasMaestro { codigoIps = rd.GetString(1), fechaCenso = rd.GetDateTime(2), detalle = new List<dataCensoCamasDetalle>() };
                            respuesta.censos.Add(censo);
                        }

                        censo.detalle.Add(new dataCensoCamasDetalle { grupoCamas = rd.GetString(3), camasInstaladas = rd.GetInt32(4), camasOcupadas = rd.GetInt32(5) });
                    }
                }
            }

            // Success means at least one row was found. The message is null on success.
            respuesta.exitoso = respuesta.censos.Count > 0;
            respuesta.mensaje = respuesta.exitoso ? null : "No hay censos de la IPS " + paramConsulta.codigoIps + ".";
            return respuesta;
        }

        public MensajesRetornar ConsultarTopIpsMasDispGrupoCamas(dataQueryParams paramConsulta, string usuario)
        {
            // DESC puts the IPS with the most available beds first.
            return ConsultarTopIps(paramConsulta, "DESC");
        }

        public MensajesRetornar ConsultarTopIpsMenosDispGrupoCamas(dataQueryParams paramConsulta, string usuario)
        {
            return ConsultarTopIps(paramConsulta, "ASC");
        }

        public MensajesRetornar ConsultarCamasUciCtrl_DB_DUES(string usuario)
        {
            // Only rows with Controlada = 1 are returned; the general query below has no filter.
            return Consultar("DUES", new SqliteCommand("SELECT CodigoIps, NombreIps, " + sqlDisponibilidad + " FROM CamasUci WHERE Controlada = 1"));
        }

        public MensajesRetornar ConsultarCamasUciGrl_DB_DUES(string usuario)
        {
            return Consultar("DUES", new SqliteCommand("SELECT CodigoIps, NombreIps, " + sqlDisponibilidad + " FROM CamasUci"));
        }

        private static MensajesRetornar ConsultarTopIps(dataQueryParams paramConsulta, string orden)
        {
            // For each IPS, the correlated subquery picks its latest census by date, breaking ties
            // with the higher IdCenso. An IPS whose latest census lacks the requested group drops
            // out, even if older censuses have that group. LIMIT is bound to cantidad.
            var cmd = new SqliteCommand("SELECT m.CodigoIps, m.FechaCenso, " + sqlDisponibilidad + " FROM CensoCamasMaestro m JOIN CensoCamasDetalle USING (IdCenso) WHERE GrupoCamas = @grupoCamas AND IdCenso = (SELECT u.IdCenso FROM CensoCamasMaestro u WHERE u.CodigoIps = m.CodigoIps ORDER BY u.FechaCenso DESC, u.IdCenso DESC LIMIT 1) ORDER BY CamasDisponibles " + orden + " LIMIT @cantidad");
            cmd.Parameters.AddWithValue("@grupoCamas", paramConsulta.grupoCamas);
            cmd.Parameters.AddWithValue("@cantidad", paramConsulta.cantidad);
            return Consultar("PorcOcupacion", cmd);
        }

        /// <summary>
        /// Always reports exitoso true. No rows give an empty table, and database exceptions
        /// propagate to the caller.
        /// </summary>
        private static MensajesRetornar Consultar(string conexion, SqliteCommand cmd)
        {
            using (var cn = Utilidades.AbrirConexion(conexion))
            using (var da = new SqliteDataAdapter(cmd))
            {
                // The commands arrive without a connection, so one must be attached before Fill
                // runs.
                cmd.Connection = cn;
                var datos = new DataTable();
                da.Fill(datos);
                return new MensajesRetornar { exitoso = true, datos = datos };
            }
        }
    }
}
