#!/usr/bin/env bash
# Starts the component with the stand-ins of stubs/: builds the ACS stand-in and publishes the
# component, starts the ACS stand-in, lays out the component's data folder as an installer would,
# and runs the component in Production on https://127.0.0.1:62482. Ctrl+C stops both.
# Everything it makes lives in stubs/state (STUBS_STATE): acs/ is the ACS stand-in's state (put your
# cameras in acs/cameras.json), gpio.txt is the GPIO board, data/ the component's data folder.
set -euo pipefail
stubs=$(cd "$(dirname "$0")" && pwd)
state=${STUBS_STATE:-$stubs/state}
mkdir -p "$state/data/Data" "$state/data/Logs"

dotnet build -v q -nologo "$stubs/AcsServer/AcsServer.csproj" -o "$state/acs-bin" >/dev/null
dotnet publish -v q -nologo "$stubs/../BWCInCar/BWCInCar.csproj" -c Release -o "$state/component" >/dev/null
echo "$state/data" > "$state/component/ComponentDataPath.txt"

export ACS_STUB_STATE=$state/acs
rm -f "$ACS_STUB_STATE/registry.json"
setsid dotnet "$state/acs-bin/AcsServer.dll" &
acs=$!
trap 'kill $acs 2>/dev/null; wait $acs 2>/dev/null || true' EXIT
until [ -f "$ACS_STUB_STATE/registry.json" ]; do kill -0 $acs || exit 1; sleep 0.2; done
sleep 1

export REGISTRY_STUB_FILE=$ACS_STUB_STATE/registry.json
export GPIO_STUB_FILE=$state/gpio.txt
export PATH=$stubs/bin:$PATH
export ASPNETCORE_ENVIRONMENT=Production
cd "$state/component"
dotnet BWCInCar.dll || true
