#!/bin/bash
# Stand-in for the firmware download server: serves manifest.json and firmware.bin on 127.0.0.1:8081,
# where the ManifestUrl in 002_ESPFlasher/src/projects.json points.
cd "$(dirname "$0")"
exec python3 -m http.server 8081 --bind 127.0.0.1
