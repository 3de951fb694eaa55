#!/usr/bin/env bash
# Serves an ASP.NET site folder (Global.asax, web.config, markup, bin/) under Mono:
# fastcgi-mono-server4 behind nginx, both on localhost.
#   bash scripts/site.sh start SITE_DIR HTTP_PORT [VDIR]  (the FastCGI port is HTTP_PORT + 1000;
#     VDIR serves the site under /VDIR/, as an IIS application, instead of /)
#   bash scripts/site.sh stop HTTP_PORT
set -eu
cmd=$1
if [ "$cmd" = start ]; then
  site=$(cd "$2" && pwd); port=$3; vdir=${4:+/$4}
else
  port=$2
fi
fcgi=$((port + 1000))
run=/tmp/pelnodex-site-$port
if [ "$cmd" = stop ]; then
  # Waits for both servers to end, so that a site started next finds the ports free.
  for f in nginx fcgi; do
    [ -f $run/$f.pid ] || continue
    pid=$(cat $run/$f.pid)
    kill "$pid" 2>/dev/null || true
    for i in $(seq 1 100); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
  done
  exit 0
fi
mkdir -p $run/tmp
cat > $run/nginx.conf <<CONF
worker_processes 1;
pid $run/nginx.pid;
error_log $run/error.log;
events { worker_connections 64; }
http {
  access_log $run/access.log;
  client_body_temp_path $run/tmp/body;
  proxy_temp_path $run/tmp/proxy;
  fastcgi_temp_path $run/tmp/fastcgi;
  uwsgi_temp_path $run/tmp/uwsgi;
  scgi_temp_path $run/tmp/scgi;
  client_max_body_size 50m;
  server {
    listen 127.0.0.1:$port;
    root $site;
    location / {
      fastcgi_pass 127.0.0.1:$fcgi;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
export MONO_IOMAP=all
nohup fastcgi-mono-server4 /applications=$vdir/:$site /socket=tcp:127.0.0.1:$fcgi > $run/fcgi.log 2>&1 &
echo $! > $run/fcgi.pid
nginx -c $run/nginx.conf
for i in $(seq 1 60); do
  code=$(curl -s -o /dev/null -w '%{http_code}' http://127.0.0.1:$port$vdir/ || true)
  [ "$code" != 000 ] && [ "$code" != 502 ] && break
  sleep 1
done
echo "site $site on http://127.0.0.1:$port$vdir/ (logs in $run)"
