#!/usr/bin/env bash
# Starts (start) or stops (stop) the servers the client and the tests talk to:
# - proftpd, the real FTP server (Debian's proftpd-core, not a stand-in), on 127.0.0.1:21,
#   serving the FTP root $RUN/ftproot to the accounts of stubs/accounts ("login password" a line).
# - the web service stand-in (stubs/TORTEBEXServices) on http://localhost:8088/, for the same
#   accounts, with each login's configuration in $RUN/data/<login>.xml, copied from the seed
#   stubs/TORTEBEXServices/<login>.xml when missing (its local folders under $RUN/client).
# - Debian's aiosmtpd, a real SMTP server, on 127.0.0.1:25, printing each mail it gets to
#   $RUN/mail.log.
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

start_service() {
	mkdir -p "$RUN/data" "$RUN/client/root"
	for seed in "$STUBS"/TORTEBEXServices/*.xml; do
		data="$RUN/data/$(basename "$seed")"
		[ -f "$data" ] || sed "s#@RUN@#$RUN#g" "$seed" > "$data"
		login=$(basename "$seed" .xml)
		for alias in $(grep -o '<Alias>[^<]*' "$data" | cut -d'>' -f2); do
			mkdir -p "$RUN/ftproot/$login/$alias/tx" "$RUN/ftproot/$login/$alias/rx"
		done
	done
	chown -R nobody:nogroup "$RUN/ftproot"
	running "$RUN/service.pid" && return
	dotnet build -v q -nologo "$STUBS/TORTEBEXServices" -o "$RUN/service" >/dev/null
	nohup mono "$RUN/service/TORTEBEXServices.exe" "$STUBS/accounts" "$RUN/data" "$RUN/ftproot" > "$RUN/service.log" 2>&1 &
	echo $! > "$RUN/service.pid"
	for _ in $(seq 100); do grep -q Listening "$RUN/service.log" && return; sleep 0.1; done
	echo "the web service stand-in did not start, see $RUN/service.log" >&2; exit 1
}

start_smtp() {
	running "$RUN/smtp.pid" && return
	nohup /usr/bin/python3 -u -m aiosmtpd -n -l 127.0.0.1:25 >> "$RUN/mail.log" 2>&1 &
	echo $! > "$RUN/smtp.pid"
	for _ in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/25) 2>/dev/null && return; sleep 0.1; done
	echo "the SMTP server did not start, see $RUN/mail.log" >&2; exit 1
}

stop() {
	for pid in "$RUN"/*.pid; do
		[ -f "$pid" ] && kill "$(cat "$pid")" 2>/dev/null || true
		for _ in $(seq 50); do running "$pid" || break; sleep 0.1; done
		rm -f "$pid"
	done
}

case "${1:-start}" in
	start) mkdir -p "$RUN"; start_ftp; start_service; start_smtp ;;
	stop) stop ;;
	*) echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
