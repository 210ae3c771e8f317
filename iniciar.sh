#!/bin/bash
# Builds the service and serves it at http://127.0.0.1:8080: Mono's FastCGI server behind nginx.
set -e
cd "$(dirname "$0")"
dotnet build src
mkdir -p src/App_Data
[ -f src/App_Data/PorcOcupacion.db ] || sqlite3 src/App_Data/PorcOcupacion.db < db/PorcOcupacion.sql
fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 &
trap "kill $!" EXIT
nginx -p "$PWD" -c nginx.conf
