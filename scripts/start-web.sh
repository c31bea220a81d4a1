#!/usr/bin/env bash
# Sourced after setup.sh: starts Mono's FastCGI server with the web root and nginx in front of it,
# on http://127.0.0.1:8080/.
sed -e "s|@RUN@|$RUN|g" -e "s|@ROOT@|$ROOT|g" "$ROOT/conf/nginx.conf" >"$RUN/nginx.conf"
if [ -f "$RUN/fastcgi.pid" ]; then kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null || true; fi
if [ -f "$RUN/nginx.pid" ]; then kill "$(cat "$RUN/nginx.pid")" 2>/dev/null || true; sleep 1; fi
nohup fastcgi-mono-server4 "/applications=/:$ROOT/002_CPool/src" /socket=tcp:127.0.0.1:9000 \
    >"$RUN/fastcgi.log" 2>&1 &
echo $! >"$RUN/fastcgi.pid"
nginx -c "$RUN/nginx.conf" -p "$RUN"
wait_port 9000
wait_port 8080
