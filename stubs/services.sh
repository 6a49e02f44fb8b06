#!/usr/bin/env bash
# Starts (start) or stops (stop) the servers the client and the tests talk to:
# - proftpd, the real FTP server (Debian's proftpd-core, not a stand-in), on 127.0.0.1:21,
#   serving the FTP root $RUN/ftproot to the accounts of stubs/accounts ("login password" a line).
# Each is started only when it is not running yet.
set -euo pipefail
STUBS=$(cd "$(dirname "$0")" && pwd)
RUN=${DRADAVO_STUBS_RUN:-/tmp/dradavo-stubs}

running() { [ -f "$1" ] && kill -0 "$(cat "$1")" 2>/dev/null; }

start_ftp() {
	running "$RUN/proftpd.pid" && return
	mkdir -p "$RUN/ftproot"
	chown nobody:nogroup "$RUN/ftproot"
	gid=$(getent group nogroup | cut -d: -f3)
	: > "$RUN/ftpd.passwd"
	while read -r login password; do
		[ -n "$login" ] || continue
		echo "$login:$(openssl passwd -6 "$password"):$(id -u nobody):$gid::$RUN/ftproot:/bin/false" >> "$RUN/ftpd.passwd"
	done < "$STUBS/accounts"
	chmod 600 "$RUN/ftpd.passwd"
	sed "s#@RUN@#$RUN#g" "$STUBS/proftpd.conf" > "$RUN/proftpd.conf"
	proftpd -c "$RUN/proftpd.conf"
	for _ in $(seq 50); do running "$RUN/proftpd.pid" && return; sleep 0.1; done
	echo "proftpd did not start, see $RUN/proftpd.log" >&2; exit 1
}

stop() {
	for pid in "$RUN"/*.pid; do
		[ -f "$pid" ] && kill "$(cat "$pid")" 2>/dev/null || true
		rm -f "$pid"
	done
}

case "${1:-start}" in
	start) mkdir -p "$RUN"; start_ftp ;;
	stop) stop ;;
	*) echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
