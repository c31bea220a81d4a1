#!/usr/bin/env bash
# Starts the whole program for a person: PostgreSQL with the schema, the SQL Server stand-in and
# the web host. Then open http://127.0.0.1:8080/Login.aspx. Stop it with scripts/stop.sh.
source "$(dirname "${BASH_SOURCE[0]}")/setup.sh"
source "$ROOT/scripts/start-web.sh"
echo "CPool is served at http://127.0.0.1:8080/Login.aspx"
