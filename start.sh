#!/usr/bin/env bash
# Starts the web services as IIS would serve them: a private PostgreSQL cluster, fastcgi-mono-server4
# serving src/, and nginx in front of it on 127.0.0.1. Runs until stopped, then stops what it started.
# FRESH=1 starts on a new, empty database.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
RUN=$ROOT/run
PG_PORT=54329 FCGI_PORT=9100 HTTP_PORT=8099
PG_BIN=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
cd "$ROOT"

dotnet build src/WcfService.csproj -nologo -v q
mkdir -p "$RUN/logs" "$RUN/anexos" "$RUN/nginx"
chmod 755 "$RUN"
# The cluster and its log belong to the postgres user, in run/ when that user can reach it.
PG_DIR=$RUN/postgresql
su postgres -s /bin/sh -c "test -x '$RUN'" || PG_DIR=/var/tmp/wcfservice-$(echo "$ROOT" | md5sum | cut -c1-8)
[ "${FRESH:-0}" = 1 ] && rm -rf "$PG_DIR"
if [ ! -d "$PG_DIR/data" ]; then
    install -d -o postgres -g postgres "$PG_DIR" "$PG_DIR/data"
    su postgres -s /bin/sh -c "$PG_BIN/initdb -D '$PG_DIR/data' -A trust -U postgres" > "$RUN/logs/initdb.log"
    NEW_DB=1
fi

pids=()
stop() {
    for pid in "${pids[@]}"; do kill "$pid" 2>/dev/null || true; done
    su postgres -s /bin/sh -c "$PG_BIN/pg_ctl -D '$PG_DIR/data' -m fast stop" > /dev/null 2>&1 || true
    wait 2>/dev/null || true
}
trap stop EXIT
trap 'exit 0' INT TERM

su postgres -s /bin/sh -c "$PG_BIN/pg_ctl -D '$PG_DIR/data' -o '-p $PG_PORT -k /tmp -c listen_addresses=127.0.0.1' -l '$PG_DIR/postgresql.log' -w start" > /dev/null
if [ -n "${NEW_DB:-}" ]; then
    psql -q -h 127.0.0.1 -p $PG_PORT -U postgres -c "CREATE DATABASE demo"
    cat src/App_Data/*.sql stubs/*.sql | psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p $PG_PORT -U postgres -d demo
fi

export PERCURSOSGP100=$ROOT/src/bin
fastcgi-mono-server4 /applications=/:"$ROOT/src/" /socket=tcp:127.0.0.1:$FCGI_PORT \
    > "$RUN/logs/fastcgi.log" 2>&1 &
pids+=($!)

cat > "$RUN/nginx.conf" <<CONF
daemon off;
user root;
pid $RUN/nginx/nginx.pid;
error_log $RUN/logs/nginx-error.log;
events {}
http {
    access_log $RUN/logs/nginx-access.log;
    client_body_temp_path $RUN/nginx/body;
    fastcgi_temp_path $RUN/nginx/fastcgi;
    proxy_temp_path $RUN/nginx/proxy;
    uwsgi_temp_path $RUN/nginx/uwsgi;
    scgi_temp_path $RUN/nginx/scgi;
    server {
        listen 127.0.0.1:$HTTP_PORT;
        root $ROOT/src;
        location / {
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
nginx -c "$RUN/nginx.conf" &
pids+=($!)

echo "Services at http://127.0.0.1:$HTTP_PORT/ (for example http://127.0.0.1:$HTTP_PORT/Authentication/Authentication.svc)"
wait -n "${pids[@]}"
