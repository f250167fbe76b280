#!/usr/bin/env bash
# Starts the Selnevel VNC viewer against the stand-in device (stubs/DeviceStandIn) on 127.0.0.1, at the port of
# the viewer's .config; discovery lists 127.0.0.1. Builds first. The viewer opens on $DISPLAY when it is set,
# else under xvfb-run. Arguments go to the device, e.g.  ./run-vnc.sh --password secret --sfp
set -euo pipefail
cd "$(dirname "$0")"
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1
make -s -C stubs/devconfig
dotnet build stubs/DeviceStandIn/DeviceStandIn.csproj -nologo -v q -clp:ErrorsOnly >/dev/null
dotnet build SelnevelVNCViewer/SelnevelVNCViewer.csproj -nologo -v q -clp:ErrorsOnly >/dev/null
bin=SelnevelVNCViewer/bin/Debug/net48
port=$(sed -n 's/.*key="port" value="\([0-9]*\)".*/\1/p' "$bin/SelnevelVNCViewer.exe.config")
mono stubs/DeviceStandIn/bin/Debug/net48/DeviceStandIn.exe --port "${port:-5900}" "$@" &
device=$!
trap 'kill "$device" 2>/dev/null' EXIT
export DEVCONFIG_DEVICES="127.0.0.1=Stand-in device"
cd "$bin"
if [ -n "${DISPLAY:-}" ]; then mono SelnevelVNCViewer.exe; else xvfb-run -a mono SelnevelVNCViewer.exe; fi
