#!/bin/bash
# LPWAS build, test and start.
#   ./lpwas.sh test    install what is missing, build, start the services, run the tests
#                      (xunit arguments may follow, e.g. -class LPWAS.Tests.SiteTests)
#   ./lpwas.sh start   install what is missing, build, start the services and the site at
#                      http://127.0.0.1:8080/, and keep them running until stopped (Ctrl+C)
set -e
ROOT="$(cd "$(dirname "$0")" && pwd)"
RUN="$ROOT/.run"
WEB="$ROOT/web"
export MONO_IOMAP=all
PKGS="mono-complete mono-fastcgi-server4 nginx mariadb-server python3-aiosmtpd"

install() {
    local missing=""
    for p in $PKGS; do dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"; done
    if [ -n "$missing" ]; then
        apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -y -q $missing
    fi
}

build() {
    dotnet build "$ROOT/LPWAS.slnx" -nologo -v q -clp:ErrorsOnly
}

stop_services() {
    pkill -f "fastcgi-mono-server4.exe /applications=/:$WEB " 2>/dev/null || true
    [ -f "$RUN/nginx.pid" ] && kill "$(cat "$RUN/nginx.pid")" 2>/dev/null || true
    for f in "$RUN"/*.pid; do
        [ -f "$f" ] || continue
        kill "$(cat "$f")" 2>/dev/null || true
        rm -f "$f"
    done
}

wait_port() {  # host port seconds
    for i in $(seq 1 "$3"); do
        (echo >/dev/tcp/$1/$2) 2>/dev/null && return 0
        sleep 1
    done
    echo "port $1:$2 did not open" >&2; return 1
}

start_site() {
    # exports: import.csv/errors.csv of the import (AppSetting exportpath); backup: the *.bak
    # files the Tools page offers (BackupPath, served under BackupURL)
    mkdir -p "$RUN/nginx" "$WEB/logs" "$WEB/exports" "$WEB/backup"
    cat > "$RUN/nginx.conf" <<NGINX
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 64; }
http {
    include /etc/nginx/mime.types;
    access_log off;
    client_body_temp_path $RUN/nginx/body;
    fastcgi_temp_path $RUN/nginx/fastcgi;
    proxy_temp_path $RUN/nginx/proxy;
    uwsgi_temp_path $RUN/nginx/uwsgi;
    scgi_temp_path $RUN/nginx/scgi;
    client_max_body_size 20m;
    server {
        listen 127.0.0.1:8080;
        root $WEB;
        location = / { return 302 /Login.aspx; }
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
NGINX
    cd "$WEB" && fastcgi-mono-server4 /applications=/:"$WEB" /socket=tcp:127.0.0.1:9000 \
        > "$RUN/fastcgi.log" 2>&1 &
    echo $! > "$RUN/fastcgi.pid"
    # IIS restarts the application on any change in bin/, which the restart page makes by creating
    # or deleting bin/lpwas.rs; fastcgi-mono-server4 watches only the assemblies and config files,
    # so a change of the marker touches web.config: the next request runs Application_Start again.
    ( set +e; was=; [ -e "$WEB/bin/lpwas.rs" ] && was=1
      while sleep 1; do
          now=; [ -e "$WEB/bin/lpwas.rs" ] && now=1
          [ "$now" != "$was" ] && touch "$WEB/web.config" && was=$now
      done ) > /dev/null 2>&1 &
    echo $! > "$RUN/restartwatch.pid"
    nginx -c "$RUN/nginx.conf" -p "$RUN"
    wait_port 127.0.0.1 8080 30
}

# MariaDB (own data folder, port 3307) behind the SQL Server stand-in on 127.0.0.1:1433;
# the database lpwas (user lpwas/lpwas) is made anew from db/schema.sql when the schema changed.
start_db() {
    local data="$RUN/mariadb" sock="$RUN/mariadb.sock" my="Server=127.0.0.1;Port=3307"
    local sum; sum="$(sha1sum < "$ROOT/db/schema.sql")"
    [ -d "$data/mysql" ] || mariadb-install-db --user=root --datadir="$data" --skip-test-db \
        > "$RUN/mariadb-install.log" 2>&1
    for i in $(seq 1 30); do (echo >/dev/tcp/127.0.0.1/3307) 2>/dev/null || break; sleep 1; done
    mariadbd --user=root --datadir="$data" --socket="$sock" --port=3307 --bind-address=127.0.0.1 \
        --skip-name-resolve --lower-case-table-names=1 --character-set-server=utf8mb4 \
        --collation-server=utf8mb4_general_ci --log-error="$RUN/mariadb.log" --pid-file="$RUN/mariadb.pid" \
        >> "$RUN/mariadb.log" 2>&1 &
    echo $! > "$RUN/mariadb.pid"
    wait_port 127.0.0.1 3307 60
    dotnet "$ROOT/stubs/SqlServer/bin/SqlServer.dll" "$my" > "$RUN/sqlserver.log" 2>&1 &
    echo $! > "$RUN/sqlserver.pid"
    if [ "$(cat "$data/schema.sha1" 2>/dev/null)" != "$sum" ]; then
        mariadb --socket="$sock" -uroot -e "DROP DATABASE IF EXISTS lpwas;
            CREATE DATABASE lpwas; CREATE USER IF NOT EXISTS 'lpwas'@'%' IDENTIFIED BY 'lpwas';
            GRANT ALL ON lpwas.* TO 'lpwas'@'%';"
        dotnet "$ROOT/stubs/SqlServer/bin/SqlServer.dll" "$my;User ID=lpwas;Password=lpwas;Database=lpwas" \
            "$ROOT/db/schema.sql"
        echo "$sum" > "$data/schema.sha1"
    fi
    wait_port 127.0.0.1 1433 30
}

# the SMTP sink that receives the site's mails, printed to .run/smtp.log
start_smtp() {
    /usr/bin/python3 -u -m aiosmtpd -n -l 127.0.0.1:2525 >> "$RUN/smtp.log" 2>&1 &
    echo $! > "$RUN/smtp.pid"
    wait_port 127.0.0.1 2525 30
}

# App_Data/local.config (web.config's appSettings file): reportpath, the absolute folder of the
# report templates and PDFs written as LPWASGenerateReport expects it, a Windows path whose last
# folder name (reports) is also the PDFs' URL; Mono maps the backslashes (MONO_IOMAP)
write_local_config() {
    printf '<appSettings>\n\t<add key="reportpath" value="%s\\" />\n</appSettings>\n' \
        "$(echo "$WEB/reports" | tr / '\\')" > "$WEB/App_Data/local.config"
}

start_services() {
    mkdir -p "$RUN"
    stop_services
    write_local_config
    start_db
    start_smtp
    start_site
}

case "$1" in
    test)
        install
        build
        trap stop_services EXIT
        # the tests begin with a new database
        rm -f "$RUN/mariadb/schema.sha1"
        start_services
        mono "$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
            "$ROOT/tests/LPWAS.Tests/bin/LPWAS.Tests.dll" -parallel none -noshadow "${@:2}"
        ;;
    start)
        install
        build
        trap stop_services EXIT
        start_services
        echo "LPWAS runs at http://127.0.0.1:8080/ (Ctrl+C stops it)"
        while true; do sleep 1; done
        ;;
    *)
        echo "usage: $0 test|start" >&2; exit 2
        ;;
esac
