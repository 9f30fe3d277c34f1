#!/usr/bin/env bash
# Starts the program on 127.0.0.1:$PORT (default 8080): lays out the web application (run/site)
# and the service (run/service, served at /SyteTia/MineNoService.svc), then runs both under
# fastcgi-mono-server4 behind nginx. Ctrl-C (or killing this script) stops both.
# NO_BUILD=1 skips the build; RUN_DIR chooses the folder the sites are laid out in.
set -euo pipefail
cd "$(dirname "$0")"
ROOT="$PWD"
PORT="${PORT:-8080}"
FASTCGI_PORT="${FASTCGI_PORT:-$((PORT + 1))}"
RUN="${RUN_DIR:-$ROOT/run}"

[ "${NO_BUILD:-}" = 1 ] || dotnet build MineNo.sln -v q -nologo

rm -rf "$RUN/site" "$RUN/service" "$RUN/nginx"
mkdir -p "$RUN/site/bin" "$RUN/site/load" "$RUN/site/save" "$RUN/service/bin" "$RUN/nginx"
cp 003_BelnoNex/*.aspx 003_BelnoNex/Web.config 003_BelnoNex/update-feed.xml "$RUN/site/"
cp 003_BelnoNex/load/* "$RUN/site/load/"
cp 003_BelnoNex/bin/Debug/net48/*.dll "$RUN/site/bin/"
sed -i "s|http://127.0.0.1:8080/|http://127.0.0.1:$PORT/|" "$RUN/site/Web.config"
cp 002_SyteTia/MineNoService.svc 002_SyteTia/Web.config "$RUN/service/"
cp 002_SyteTia/bin/Debug/net48/*.dll "$RUN/service/bin/"
# The DAQ driver's configuration file, as its installer lays it (C:\ProgramData\...), relative
# to the host's folder where Mono (MONO_IOMAP=all) looks for a path with a drive letter.
CFG="$RUN/C:/ProgramData/Measurement Computing/DAQ"
mkdir -p "$CFG"
[ -f "$CFG/CB.CFG" ] || cp stubs/MccDaq/CB.CFG "$CFG/CB.CFG"

cat > "$RUN/nginx/nginx.conf" <<CONF
worker_processes 1;
pid $RUN/nginx/nginx.pid;
error_log $RUN/nginx/error.log;
events { worker_connections 64; }
http {
    access_log off;
    client_body_temp_path $RUN/nginx/body;
    fastcgi_temp_path $RUN/nginx/fastcgi;
    proxy_temp_path $RUN/nginx/proxy;
    uwsgi_temp_path $RUN/nginx/uwsgi;
    scgi_temp_path $RUN/nginx/scgi;
    client_max_body_size 50m;
    server {
        listen 127.0.0.1:$PORT;
        root $RUN/site;
        location / {
            fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF

cd "$RUN"
MONO_IOMAP=all fastcgi-mono-server4 "/applications=/:$RUN/site/,/SyteTia:$RUN/service/" \
    "/socket=tcp:127.0.0.1:$FASTCGI_PORT" > "$RUN/fastcgi.log" 2>&1 &
FASTCGI=$!
/usr/sbin/nginx -c "$RUN/nginx/nginx.conf" -g "daemon off;" &
NGINX=$!
trap 'kill $NGINX $FASTCGI 2>/dev/null; wait 2>/dev/null' EXIT INT TERM
echo "Serving http://127.0.0.1:$PORT/IOSelector.aspx (Ctrl-C stops)"
wait -n $NGINX $FASTCGI
