#!/bin/bash
# Stand-in for the ESP32-S3: a pty that ESP_Flasher opens as its serial port (/tmp/ttyESP32 by default);
# every byte it receives (firmware image and config lines) is appended to /tmp/esp32-received.log.
exec socat -u pty,raw,echo=0,link="${1:-/tmp/ttyESP32}" OPEN:"${2:-/tmp/esp32-received.log}",creat,append
