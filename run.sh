#!/usr/bin/env bash
# Builds and runs the Activation Server on this machine, all on 127.0.0.1, state under var/.
#   ./run.sh start   build, then start the database, the SQL Server stand-in and the web site (http://127.0.0.1:8080/,
#                    also https://127.0.0.1:8443/ with a self-signed certificate)
#   ./run.sh stop    end what start began (by the pids it wrote under var/)
#   ./run.sh test    build, start, run the tests in tests/, stop; exits with the tests' result
set -e
cd "$(dirname "$0")"
ROOT=$(pwd)
VAR=$ROOT/var
export MONO_IOMAP=all
mkdir -p "$VAR"

ensure_packages() {
    local missing=()
    command -v mono >/dev/null || missing+=(mono-complete)
    command -v fastcgi-mono-server4 >/dev/null || missing+=(mono-fastcgi-server4)
    command -v nginx >/dev/null || missing+=(nginx-light)
    command -v mariadbd >/dev/null || missing+=(mariadb-server)
    /usr/bin/python3 -c 'import aiosmtpd' 2>/dev/null || missing+=(python3-aiosmtpd)
    if [ ${#missing[@]} -gt 0 ]; then
        apt-get update
        DEBIAN_FRONTEND=noninteractive apt-get install -y "${missing[@]}"
    fi
}

build() {
    dotnet build "$ROOT/ActivationServer.csproj" -nologo -v q
    # stand-ins for the key generator (web/bin/tools/) and the server's licence tool (web/alg/, its default place)
    dotnet build "$ROOT/stubs/KeyGenerator/KeyGenerator.csproj" -nologo -v q
    dotnet build "$ROOT/stubs/ALGWAS/ALGWAS.csproj" -nologo -v q
    # stand-in for Microsoft SQL Server (TDS on 127.0.0.1:1433, runs the statements on MariaDB)
    dotnet build "$ROOT/stubs/SqlServer/SqlServer.csproj" -nologo -v q
}

# waits until something listens on 127.0.0.1:$1 (up to 30 s); $2 names it in the error
wait_port() {
    for i in $(seq 1 60); do
        if (echo >/dev/tcp/127.0.0.1/"$1") 2>/dev/null; then return 0; fi
        sleep 0.5
    done
    echo "$2 did not start" >&2
    return 1
}

# SMTP sink for the password mail (pagecontent/EmailSettings.xml): keeps every message as a file in var/mail/new/
start_mail() {
    mkdir -p "$VAR/mail/new" "$VAR/mail/cur" "$VAR/mail/tmp"
    /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox "$VAR/mail" >"$VAR/mail.log" 2>&1 &
    echo $! > "$VAR/mail.pid"
    wait_port 2525 "mail sink"
}

stop_mail() {
    [ -f "$VAR/mail.pid" ] && kill "$(cat "$VAR/mail.pid")" 2>/dev/null || true
    rm -f "$VAR/mail.pid"
}

# MariaDB with its own datadir under var/ (database of Web.config's connection string, created from db/schema.sql
# when new), then the SQL Server stand-in on 127.0.0.1:1433 in front of it
start_db() {
    local data="$VAR/mysql" sock="$VAR/mysql.sock" db i
    db=$(sed -n 's/.*Initial Catalog=\([^;"]*\).*/\1/p' "$ROOT/web/Web.config" | head -1)
    db=${db:-LPWAS}
    if [ ! -d "$data/mysql" ]; then
        mariadb-install-db --no-defaults --datadir="$data" --user=root --lower-case-table-names=1 \
            --auth-root-authentication-method=normal --skip-test-db >"$VAR/mariadb-install.log" 2>&1
    fi
    mariadbd --no-defaults --user=root --datadir="$data" --socket="$sock" --skip-networking \
        --log-error="$VAR/mariadb.err" --lower-case-table-names=1 --character-set-server=utf8mb4 \
        --collation-server=utf8mb4_uca1400_as_ci --transaction-isolation=READ-COMMITTED \
        --sql-mode=MSSQL,NO_BACKSLASH_ESCAPES >/dev/null 2>&1 &
    echo $! > "$VAR/mariadb.pid"
    for i in $(seq 1 60); do
        mariadb --socket="$sock" -uroot -e 'SELECT 1' >/dev/null 2>&1 && break
        sleep 0.5
    done
    if ! mariadb --socket="$sock" -uroot -e "USE \`$db\`" >/dev/null 2>&1; then
        mariadb --socket="$sock" -uroot -e "CREATE DATABASE \`$db\`"
        mariadb --socket="$sock" -uroot "$db" < "$ROOT/db/schema.sql" ||
            { mariadb --socket="$sock" -uroot -e "DROP DATABASE \`$db\`"; echo "schema did not load" >&2; return 1; }
    fi
    dotnet "$ROOT/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll" "Server=$sock;Protocol=Unix;User ID=root;Database=$db" \
        >"$VAR/sqlserver.log" 2>&1 &
    echo $! > "$VAR/sqlserver.pid"
    wait_port 1433 "SQL Server stand-in"
}

stop_db() {
    local pid i
    [ -f "$VAR/sqlserver.pid" ] && kill "$(cat "$VAR/sqlserver.pid")" 2>/dev/null || true
    rm -f "$VAR/sqlserver.pid"
    if [ -f "$VAR/mariadb.pid" ]; then
        pid=$(cat "$VAR/mariadb.pid")
        kill "$pid" 2>/dev/null || true
        for i in $(seq 1 60); do kill -0 "$pid" 2>/dev/null || break; sleep 0.5; done
        rm -f "$VAR/mariadb.pid"
    fi
}

start_web() {
    mkdir -p "$VAR/nginx" "$ROOT/web/logs"
    # ChkLic.aspx answers over HTTPS only: a self-signed certificate for https://127.0.0.1:8443/
    [ -f "$VAR/nginx/cert.pem" ] || openssl req -x509 -newkey rsa:2048 -nodes -subj /CN=127.0.0.1 -days 3650 \
        -keyout "$VAR/nginx/cert.key" -out "$VAR/nginx/cert.pem" >/dev/null 2>&1
    fastcgi-mono-server4 /applications=/:"$ROOT/web" /socket=tcp:127.0.0.1:9000 \
        /logfile="$VAR/fastcgi.log" /printlog=false >"$VAR/fastcgi.out" 2>&1 &
    echo $! > "$VAR/fastcgi.pid"
    cat > "$VAR/nginx/nginx.conf" <<NGINX
pid $VAR/nginx/nginx.pid;
error_log $VAR/nginx/error.log;
events { worker_connections 64; }
http {
    access_log $VAR/nginx/access.log;
    client_body_temp_path $VAR/nginx/body;
    fastcgi_temp_path $VAR/nginx/fastcgi;
    proxy_temp_path $VAR/nginx/proxy;
    uwsgi_temp_path $VAR/nginx/uwsgi;
    scgi_temp_path $VAR/nginx/scgi;
    client_max_body_size 20m;
    server {
        listen 127.0.0.1:8080;
        listen 127.0.0.1:8443 ssl;
        ssl_certificate $VAR/nginx/cert.pem;
        ssl_certificate_key $VAR/nginx/cert.key;
        root $ROOT/web;
        location / {
            index Login.aspx;
            fastcgi_pass 127.0.0.1:9000;
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
        }
    }
}
NGINX
    nginx -c "$VAR/nginx/nginx.conf"
    # wait until the site answers (the first request compiles the application)
    for i in $(seq 1 120); do
        code=$(curl -s -o /dev/null -w '%{http_code}' -m 120 http://127.0.0.1:8080/Reconnect.aspx || true)
        if [ "$code" = 200 ]; then return 0; fi
        sleep 1
    done
    echo "web site did not answer" >&2
    return 1
}

stop_web() {
    [ -f "$VAR/nginx/nginx.pid" ] && kill "$(cat "$VAR/nginx/nginx.pid")" 2>/dev/null || true
    rm -f "$VAR/nginx/nginx.pid"
    [ -f "$VAR/fastcgi.pid" ] && kill "$(cat "$VAR/fastcgi.pid")" 2>/dev/null || true
    rm -f "$VAR/fastcgi.pid"
}

start() {
    ensure_packages
    build
    start_db
    start_mail
    start_web
    echo "Activation Server: http://127.0.0.1:8080/"
}

stop() {
    stop_web
    stop_mail
    stop_db
}

case "$1" in
    start) start ;;
    stop) stop ;;
    test)
        start
        set +e
        dotnet test "$ROOT/tests/ActivationServer.Tests.csproj" -nologo
        rc=$?
        stop
        exit $rc
        ;;
    *) echo "usage: $0 start|stop|test" >&2; exit 2 ;;
esac
