#!/usr/bin/env bash
# Builds everything, then starts the stand-ins and the service in a fresh working folder, ./run,
# copied from SAML/example. Ctrl+C stops all of them.
set -e
cd "$(dirname "$0")"
dotnet build SAML.slnx
rm -rf run && cp -r SAML/example run && cd run
trap 'kill $(jobs -p) 2>/dev/null' EXIT
dotnet ../stubs/Tcpgui/bin/Debug/net10.0/Tcpgui.dll --port 2306 --user postmaster@lists.example --password secret &
dotnet ../stubs/IdP/bin/Debug/net10.0/IdP.dll --url http://127.0.0.1:5100 --sp-slo http://127.0.0.1:5000/sp/idp/logout &
until curl -sf http://127.0.0.1:5100/metadata >/dev/null; do sleep 0.5; done
dotnet ../SAML/bin/Debug/net10.0/SAML.dll
