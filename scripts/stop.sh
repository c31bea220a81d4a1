#!/usr/bin/env bash
# Stops what start.sh started (PostgreSQL stays up).
RUN="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)/.run"
for name in standin fastcgi nginx smtp; do
    if [ -f "$RUN/$name.pid" ]; then kill "$(cat "$RUN/$name.pid")" 2>/dev/null || true; rm -f "$RUN/$name.pid"; fi
done
