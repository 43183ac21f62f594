#!/usr/bin/env bash
# Start: builds, writes the product's registry values, then starts the PluginService stand-in, the web
# application (fastcgi-mono-server4) and nginx in front of it; Ctrl-C or SIGTERM stops what it started.
#
#   ./run.sh [seed.xml]
#
# Settings (environment): HTTPS_PORT (8443), HTTP_PORT (8080), FASTCGI_PORT (9000),
# SEED (stubs/PluginService/seed.xml; the first argument wins).
set -euo pipefail
cd "$(dirname "$0")"
root=$PWD
HTTPS_PORT=${HTTPS_PORT:-8443}
HTTP_PORT=${HTTP_PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-9000}
seed=$(realpath "${1:-${SEED:-stubs/PluginService/seed.xml}}")
run=$root/.run
export MONO_IOMAP=all

dotnet build src -nologo -v q
dotnet build stubs/PluginService -nologo -v q
mkdir -p "$run/logs" "$run/nginx/logs"

# The values that the product's setup writes under HKLM (see Common/Enums.cs, RegistryEntry).
csharp -e "using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@\"SOFTWARE\\Torritix\\PHome\")) {
  key.SetValue(\"REG_INSTALLED_BINARY_PATH\", \"$root/src/bin\");
  key.SetValue(\"ServiceLoggingLocation\", \"$run/logs\");
  key.SetValue(\"UILanguage\", \"en-US\"); }"

if [ ! -f "$run/cert.pem" ]; then
  openssl req -x509 -nodes -newkey rsa:2048 -days 365 -subj /CN=127.0.0.1 \
    -keyout "$run/key.pem" -out "$run/cert.pem" 2>/dev/null
fi
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx/nginx.pid;
error_log $run/logs/nginx-error.log;
events {}
http {
  access_log $run/logs/nginx-access.log;
  client_body_temp_path $run/nginx/body;
  fastcgi_temp_path $run/nginx/fastcgi;
  proxy_temp_path $run/nginx/proxy;
  uwsgi_temp_path $run/nginx/uwsgi;
  scgi_temp_path $run/nginx/scgi;
  server {
    listen 127.0.0.1:$HTTP_PORT;
    listen 127.0.0.1:$HTTPS_PORT ssl;
    ssl_certificate $run/cert.pem;
    ssl_certificate_key $run/key.pem;
    root $root/src;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param HTTPS \$https if_not_empty;
      fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
    }
  }
}
CONF

pids=()
stop() {
  trap - INT TERM EXIT
  [ ${#pids[@]} -eq 0 ] || kill "${pids[@]}" 2>/dev/null || true
  wait
}
trap 'stop; exit 0' INT TERM
trap stop EXIT

mono stubs/PluginService/bin/Debug/net48/PluginService.exe "$seed" > "$run/logs/pluginservice.log" 2>&1 &
pids+=($!)
echo $! > "$run/pluginservice.pid"
fastcgi-mono-server4 /applications=/:"$root/src" /socket=tcp:127.0.0.1:$FASTCGI_PORT > "$run/logs/fastcgi.log" 2>&1 &
pids+=($!)
nginx -c "$run/nginx.conf" -p "$run/nginx" &
pids+=($!)

echo "Site:  https://127.0.0.1:$HTTPS_PORT/  (plain HTTP on http://127.0.0.1:$HTTP_PORT/ is refused)"
echo "Users: admin (DISAdmin), operator (DISUser), with any password; seed: $seed"
wait
