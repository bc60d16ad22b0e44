#!/usr/bin/env bash
# Starts the program here: builds it, lays out the run folder (git-ignored) with the sample
# bora_info.txt and the stand-ins under their Windows names, starts the server stand-in with the
# arguments given to this script, and runs the program there with the settings pointed at it.
# Type log lines into the kiosk client stand-in that the program launches; Ctrl+D ends both.
set -eu
top=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$top/src" -v quiet -nologo -clp:ErrorsOnly
rm -rf "$top/run" && mkdir -p "$top/run/C:\\BoraTelescope\\BoraTelescope_Demo"
cd "$top/run"
cp "$top/src/bora_info.txt" 'C:\XRTeleSpinCam\bora_info.txt'
cp "$top/stubs/BoraTelescope.exe" 'C:\BoraTelescope\BoraTelescope_Demo/'
cp "$top/stubs/Data_Client.exe" 'C:\XRTeleSpinCam\Data_Client\\Data_Client.exe'
python3 "$top/stubs/system_controller_server.py" serve "$@" &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for i in $(seq 100); do (exec 3<>/dev/tcp/127.0.0.1/7070) 2>/dev/null && break; sleep 0.1; done
export SYSTEM_CONTROLLER_SERVER_IP=127.0.0.1 SYSTEM_CONTROLLER_REMOTE_SERVER_IP=127.0.0.1 http_proxy=http://127.0.0.1:8070
PATH="$top/stubs/opener:$PATH" dotnet "$top/src/bin/Debug/net10.0/SystemControllerClient.dll"
