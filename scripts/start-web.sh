#!/usr/bin/env bash
# Sourced after setup.sh: starts Mono's FastCGI server with the web root (and the libraries' example
# under /examples/Libraries), nginx in front of it on http://127.0.0.1:8080/, and the SMTP stand-in
# that prints the mails it receives (Python's own smtpd) on 127.0.0.1:25.
sed -e "s|@RUN@|$RUN|g" -e "s|@ROOT@|$ROOT|g" "$ROOT/conf/nginx.conf" >"$RUN/nginx.conf"
if [ -f "$RUN/fastcgi.pid" ]; then kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null || true; fi
if [ -f "$RUN/nginx.pid" ]; then kill "$(cat "$RUN/nginx.pid")" 2>/dev/null || true; sleep 1; fi
(cd "$ROOT" && exec nohup fastcgi-mono-server4 \
    "/applications=/:$ROOT/CPool,/examples/Libraries:$ROOT/examples/Libraries" \
    /socket=tcp:127.0.0.1:9000 >"$RUN/fastcgi.log" 2>&1) &
echo $! >"$RUN/fastcgi.pid"
if [ -f "$RUN/smtp.pid" ]; then kill "$(cat "$RUN/smtp.pid")" 2>/dev/null || true; fi
nohup python3 -u -m smtpd -n -c DebuggingServer 127.0.0.1:25 >"$RUN/smtp.log" 2>&1 &
echo $! >"$RUN/smtp.pid"
nginx -c "$RUN/nginx.conf" -p "$RUN"
wait_port 25
wait_port 9000
wait_port 8080
