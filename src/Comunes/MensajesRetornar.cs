using System.Data;

namespace DRABETRO.PorcOcupacion.Comunes
{
    /// <summary>
    /// Answer of the query routes: the outcome, a message and the rows found.
    /// </summary>
    public class MensajesRetornar
    {
        public bool exitoso { get; set; }
        public string mensaje { get; set; }
        public DataTable datos { get; set; }
    }
}
