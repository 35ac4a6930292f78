#!/usr/bin/env bash
# Starts the game API server stand-in on 127.0.0.1:5080 and the example pointed at it. The server
# prints each sign-in code in this terminal. Options go on to the player, e.g. -screen-width 2560.
set -e
cd "$(dirname "$0")"
dotnet build example -v q -nologo
dotnet build stubs/GameServer -v q -nologo
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --urls http://127.0.0.1:5080 &
trap "kill $!" EXIT
until (exec 3<>/dev/tcp/127.0.0.1/5080) 2>/dev/null; do sleep 0.2; done
GAME_API_URL=http://127.0.0.1:5080 dotnet example/bin/Debug/net10.0/Example.dll "$@"
