/*
 * Checks app credentials against the UsuariosApp table and appends rows to the
 * BitacoraAutenticacion log. Both public methods open their own SQLite connection through
 * AbrirConexion, which reads a named connection string from configuration. The using blocks close
 * that connection when each call ends.
 */
using System;
using System.Configuration;
using Mono.Data.Sqlite;

namespace DRABETRO.PorcOcupacion.Comunes
{
    /// <summary>
    /// Credential check and authentication log, both kept in the PorcOcupacion database.
    /// </summary>
    public static class Utilidades
    {
        public static bool ValidarCredencialesApp(string usuario, string clave)
        {
            using (var cn = AbrirConexion("PorcOcupacion"))
            using (var cmd = new SqliteCommand("SELECT COUNT(*) FROM UsuariosApp WHERE Usuario = @usuario AND Clave = @clave", cn))
            {
                cmd.Parameters.AddWithValue("@usuario", usuario);
                cmd.Parameters.AddWithValue("@clave", clave);
                // SQLite returns COUNT(*) as a 64-bit integer. Any count above zero counts as a
                // match, so two identical user rows still give true, and both the user and the key
                // must match exactly.
                return Convert.ToInt64(cmd.ExecuteScalar()) > 0;
            }
        }

        public static void sqlInzSMSInsErrorBitacoraAutenticacion(string metodo, string mensaje, string usuario, int codigo)
        {
            using (var cn = AbrirConexion("PorcOcupacion"))
            using (var cmd = new SqliteCommand("INSERT INTO BitacoraAutenticacion (Fecha, Metodo, Mensaje, Usuario, Codigo) VALUES (@fecha, @metodo, @mensaje, @usuario, @codigo)", cn))
            {
                // The timestamp comes from the server's local clock at the moment of insertion,
                // not from the caller.
                cmd.Parameters.AddWithValue("@fecha", DateTime.Now);
                cmd.Parameters.AddWithValue("@metodo", metodo);
                cmd.Parameters.AddWithValue("@mensaje", mensaje);
                cmd.Parameters.AddWithValue("@usuario", usuario);
                cmd.Parameters.AddWithValue("@codigo", codigo);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The connection is returned already open, and the caller owns it and must dispose it. If
        /// the name is absent from configuration, the indexer yields null and this line throws.
        /// </summary>
        internal static SqliteConnection AbrirConexion(string nombre)
        {
            var cn = new SqliteConnection(ConfigurationManager.ConnectionStrings[nombre].ConnectionString);
            cn.Open();
            return cn;
        }
    }
}
