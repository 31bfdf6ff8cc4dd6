#!/bin/bash
# Stand-in for the update server: builds the Windows release each line of v0.txt names as v<version>.zip
# and serves this folder on 127.0.0.1:8080, which the setting UpdateUrl points at.
set -e
cd "$(dirname "$0")"
for version in $(cat v0.txt); do
    [ -f "v$version.zip" ] && continue
    dotnet build ../../003_Updater -r win-x64 --no-self-contained -p:Version="$version" -o "release/$version"
    (cd "release/$version" && zip -qr "../../v$version.zip" . -x settings.ini)
done
exec python3 -m http.server 8080 --bind 127.0.0.1
