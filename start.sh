#!/usr/bin/env bash
# Start command: builds, starts the score service stand-in on 127.0.0.1 (port $SCORE_PORT, default
# 8765; its store in $SCORE_SERVICE_STORE, default ScoreService.txt here), points http_proxy and
# https_proxy at it, trusts its certificate authority (SSL_CERT_FILE, a file made at each start) and
# runs the example, reading the user's actions from standard input.
# Arguments go to the example (e.g. "Test" opens the Test scene).
set -e
cd "$(dirname "$0")"
port="${SCORE_PORT:-8765}"
authority="$(mktemp)"
dotnet build Game.slnx -v q -nologo > /dev/null
dotnet stubs/Scoreoid/bin/Debug/net10.0/Scoreoid.dll "$port" "${SCORE_SERVICE_STORE:-ScoreService.txt}" "$authority" > /dev/null &
service=$!
trap 'kill $service 2>/dev/null; rm -f "$authority"' EXIT
for i in $(seq 50); do (echo > "/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.1; done
http_proxy="http://127.0.0.1:$port" https_proxy="http://127.0.0.1:$port" SSL_CERT_FILE="$authority" dotnet example/bin/Debug/net10.0/Example.dll "$@"
