#!/usr/bin/env bash
# What the two services need here, started and stopped in one place:
#   bash comercial.sh pruebas   builds everything, starts the stand-ins, runs the tests under Mono, stops
#   bash comercial.sh iniciar   builds, starts PostgreSQL with db/schema.sql, the SQL Server and SAP stand-ins,
#                               and nginx with fastcgi-mono-server4 on http://127.0.0.1:8080/
#   bash comercial.sh detener   stops all of it
set -u
raiz=$(cd "$(dirname "$0")" && pwd)
estado=/tmp/comercial
export MONO_IOMAP=all
sap_datos=${SAP_DATOS:-$estado/sap.xml}

esperar() { for _ in $(seq 1 120); do (echo > /dev/tcp/127.0.0.1/$1) 2>/dev/null && return 0; sleep 0.5; done; echo "no answer on port $1" >&2; return 1; }

compilar() { dotnet build "$raiz/LogicaDatos2.sln" -nologo -v q; }

iniciar() {
  detener
  mkdir -p $estado/correo $estado/nginx
  bash "$raiz/stubs/SqlServer/run.sh" start || return 1
  [ -f "$sap_datos" ] || echo '<Datos />' > "$sap_datos"
  nohup mono "$raiz/stubs/ServicioConsumo/bin/Debug/net48/ServicioConsumo.exe" "$sap_datos" > $estado/sap.log 2>&1 &
  echo $! > $estado/sap.pid
  esperar 8091 || return 1
  [ "${1:-}" = "--sin-web" ] && return 0
  local puerto=9001
  for app in ws_comercial ws_comercial2; do
    nohup fastcgi-mono-server4 /applications=/$app:"$raiz/$app/src" /socket=tcp:127.0.0.1:$puerto \
      > $estado/$app.log 2>&1 &
    echo $! > $estado/$app.pid
    puerto=$((puerto + 1))
  done
  cat > $estado/nginx/nginx.conf <<CONF
pid $estado/nginx/nginx.pid;
error_log $estado/nginx/error.log;
events {}
http {
  access_log off;
  client_max_body_size 100m;
  client_body_temp_path $estado/nginx;
  fastcgi_temp_path $estado/nginx;
  fastcgi_read_timeout 300;
  server {
    listen 127.0.0.1:8080;
    location /ws_comercial/ { include /etc/nginx/fastcgi_params; fastcgi_param PATH_INFO ""; fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name; fastcgi_pass 127.0.0.1:9001; }
    location /ws_comercial2/ { include /etc/nginx/fastcgi_params; fastcgi_param PATH_INFO ""; fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name; fastcgi_pass 127.0.0.1:9002; }
  }
}
CONF
  # ws_comercial2's WCF host opens on its first request; requests waiting for it then reach Mono's
  # unlocked request queue together and some are lost, so one request opens it before any client.
  nginx -c $estado/nginx/nginx.conf && esperar 8080 && esperar 9001 && esperar 9002 &&
    curl -sf -o /dev/null --max-time 120 "http://127.0.0.1:8080/ws_comercial2/Service1.svc?wsdl"
}

detener() {
  [ -f $estado/nginx/nginx.pid ] && nginx -c $estado/nginx/nginx.conf -s stop 2>/dev/null
  for p in $estado/*.pid; do [ -f "$p" ] && kill "$(cat "$p")" 2>/dev/null; rm -f "$p"; done
  bash "$raiz/stubs/SqlServer/run.sh" stop > /dev/null 2>&1
  return 0
}

case "${1:-}" in
  iniciar) compilar && iniciar ;;
  detener) detener ;;
  pruebas)
    compilar && iniciar || { detener; exit 1; }
    mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe \
      "$raiz/tests/LogicaDatos2.Tests/bin/Debug/net48/LogicaDatos2.Tests.dll" | tee $estado/pruebas.log
    rc=${PIPESTATUS[0]}
    grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*' $estado/pruebas.log |
      awk -F'[:,] *' '{ print $2 - $4 - $6 " passed, " $4 + $6 " failed" }'
    detener
    exit $rc ;;
  *) echo "uso: bash comercial.sh pruebas|iniciar|detener" >&2; exit 2 ;;
esac
