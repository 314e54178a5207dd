#!/usr/bin/env bash
# Starts the game as a player would. On a desktop it is just the program. Without a display it
# first starts Xvfb (1280x720) with matchbox-window-manager, so the game's full screen fills it;
# without a sound card OpenAL's silent output stands in.
set -euo pipefail
cd "$(dirname "$0")"

if [ -z "${DISPLAY:-}" ]; then
    export DISPLAY=:99
    Xvfb "$DISPLAY" -screen 0 1280x720x24 >/dev/null 2>&1 &
    sleep 2
    matchbox-window-manager -use_titlebar no >/dev/null 2>&1 &
    sleep 1
    echo "Display $DISPLAY (Xvfb): see it with 'DISPLAY=$DISPLAY import -window root shot.png'"
fi
if [ ! -e /dev/snd ] && [ -z "${ALSOFT_DRIVERS:-}" ]; then
    export ALSOFT_DRIVERS=null
fi

exec dotnet run --project LunarPanda/LunarPanda.csproj
