using System;
using System.Collections.Generic;

namespace DRABETRO.PorcOcupacion.Data
{
    /// <summary>
    /// A census of one IPS at one date, with its bed groups.
    /// </summary>
    public class dataCensoCamasMaestro
    {
        public string codigoIps { get; set; }
        public DateTime fechaCenso { get; set; }
        public List<dataCensoCamasDetalle> detalle { get; set; }
    }

    /// <summary>
    /// Installed and occupied beds of one bed group in a census.
    /// </summary>
    public class dataCensoCamasDetalle
    {
        public string grupoCamas { get; set; }
        public int camasInstaladas { get; set; }
        public int camasOcupadas { get; set; }
    }

    /// <summary>
    /// Filters of the query routes.
    /// </summary>
    public class dataQueryParams
    {
        public string codigoIps { get; set; }
        public string grupoCamas { get; set; }
        public int cantidad { get; set; }
    }

    /// <summary>
    /// Answer of the census routes.
    /// </summary>
    public class dataResponseCensoCamas
    {
        public bool exitoso { get; set; }
        public string mensaje { get; set; }
        public List<dataCensoCamasMaestro> censos { get; set; }
    }
}
