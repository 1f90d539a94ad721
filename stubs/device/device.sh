#!/usr/bin/env bash
# Stand-in for the measuring device (the black boxes that send time rows) and for the caliper: a virtual serial
# port pair made by socat (a pty), one end linked as DEVICE_PORT (default /dev/ttyUSB0, so that
# SerialPort.GetPortNames lists it), on which this script sends the device's own lines.
# Mono opens a pty as a serial port only with the modem-line shim preloaded (modemlines.c): this script builds it
# with cc and prints the LD_PRELOAD to start the program with.
#   device.sh [timerows [SENSORS]]  every DEVICE_INTERVAL seconds (default 5) a hit: "IN 01 nnnnn nnnnn" ... one line
#                                   for each box of SENSORS sensors (default 6, made even; the hit sensor reads 0), then ">>>86"
#                                   (battery 8.6 V)
#   device.sh caliper               every DEVICE_INTERVAL seconds a caliper line "DATA=+123mm,BAT=3900mV"
#   device.sh send                  the lines read from stdin
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
port=${DEVICE_PORT:-/dev/ttyUSB0}
interval=${DEVICE_INTERVAL:-5}
shim=${DEVICE_SHIM:-$here/obj/modemlines.so}
if [ ! "$shim" -nt "$here/modemlines.c" ]; then
  mkdir -p "$(dirname "$shim")"
  cc -shared -fPIC -O2 -o "$shim.$$" "$here/modemlines.c" -ldl && mv -f "$shim.$$" "$shim"
fi
echo "device on $port; start the program with LD_PRELOAD=$shim" >&2

timerows() {
  local sensors=$(( (${1:-6} + 1) / 2 * 2 )) hit=0
  while :; do
    local times=() s d
    for ((s = 0; s < sensors; s++)); do
      d=$(( (s - hit + sensors) % sensors )); d=$(( d < sensors - d ? d : sensors - d ))
      times+=($(( d == 0 ? 0 : 900 + 350 * d + RANDOM % 40 )))
    done
    for ((s = 0; s < sensors; s += 2)); do
      printf 'IN %02d %05d %05d\r\n' $(( s / 2 + 1 )) "${times[s]}" "${times[s + 1]}"
    done
    printf '>>>86\r\n'
    hit=$(( (hit + 1) % sensors ))
    sleep "$interval"
  done
}

caliper() {
  while :; do
    printf 'DATA=+%dmm,BAT=3900mV\r\n' $(( 100 + RANDOM % 400 ))
    sleep "$interval"
  done
}

send() {
  while IFS= read -r line; do printf '%s\r\n' "$line"; done
}

mode=${1:-timerows}
case "$mode" in
  timerows) timerows "${2:-6}" ;;
  caliper) caliper ;;
  send) send ;;
  *) echo "usage: $0 [timerows [SENSORS] | caliper | send]" >&2; exit 2 ;;
esac | socat -u STDIN "pty,link=$port,raw,echo=0"
