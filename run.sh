#!/usr/bin/env bash
# 이 PC 에서 HEALER 실행: 대역(HEALER 서버, 웹 API)을 띄우고 설정을 그쪽(127.0.0.1)으로 돌린 뒤 프로그램을 연다.
# xingAPI / Champion 대역은 프로그램과 같은 프로세스 안에서 돈다 (README 의 stubs/ 표).
set -e
cd "$(dirname "$0")"
dotnet build src -v q -nologo
dotnet build stubs/HealerServer -v q -nologo
dotnet build stubs/WebApi -v q -nologo

export XINGAPI_DIR="$PWD/src/bin/Debug/net48" HEALER_DIR="${HEALER_DIR:-$HOME/.healer}"
export HEALER_SERVER_HOST=127.0.0.1 HEALER_SERVER_PORT=39180
export TELEGRAM_API_BASE=http://127.0.0.1:18080 DEEPSEEK_API_BASE=http://127.0.0.1:18080 NEWS_API_BASE=http://127.0.0.1:18080

mono stubs/HealerServer/bin/Debug/net48/HealerServerStandIn.exe 39180 "$HEALER_DIR/healer_server_store.json" &
mono stubs/WebApi/bin/Debug/net48/WebApiStandIn.exe 18080 &
trap 'kill $(jobs -p) 2>/dev/null' EXIT

if [ -n "$DISPLAY" ]; then mono src/bin/Debug/net48/HEALER.exe; else xvfb-run -a mono src/bin/Debug/net48/HEALER.exe; fi
