CREATE TABLE UsuariosApp (Usuario TEXT PRIMARY KEY, Clave TEXT NOT NULL);
CREATE TABLE BitacoraAutenticacion (Fecha DATETIME, Metodo TEXT, Mensaje TEXT, Usuario TEXT, Codigo INTEGER);
CREATE TABLE CensoCamasMaestro (IdCenso INTEGER PRIMARY KEY, CodigoIps TEXT NOT NULL, FechaCenso DATETIME NOT NULL, Usuario TEXT NOT NULL);
CREATE TABLE CensoCamasDetalle (IdCenso INTEGER NOT NULL REFERENCES CensoCamasMaestro, GrupoCamas TEXT NOT NULL, CamasInstaladas INTEGER NOT NULL, CamasOcupadas INTEGER NOT NULL);
CREATE TABLE CamasUci (CodigoIps TEXT PRIMARY KEY, NombreIps TEXT, Controlada INTEGER NOT NULL, CamasInstaladas INTEGER NOT NULL, CamasOcupadas INTEGER NOT NULL);
