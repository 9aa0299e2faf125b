#!/bin/bash
# Tries the program against the stand-in portal (server.py beside this file): builds the program, starts the
# stand-in on PORT (default 8089), puts beside the .exe a sample.xml made from the shipped one, pointed at the
# stand-in and with attachments that exist on this machine, and opens the program. Run it as an ordinary user
# with a display; the stand-in stops when the program's window is closed.
set -e
cd "$(dirname "$0")/../.."
PORT=${1:-8089}
OUT=src/sEpendyseis-AA411_B/bin/Debug/net48
dotnet build src/sEpendyseis-AA411_B
mkdir -p "$OUT/documents"
head -c 20480 /dev/urandom > "$OUT/documents/adeia.pdf"
head -c 51200 /dev/urandom > "$OUT/documents/meleti.pdf"
sed -e "s#https://www.ependyseis.gr/mis/#http://127.0.0.1:$PORT/mis/#" -e "s#C:\\\\ependyseis\\\\#$PWD/$OUT/documents/#" \
    src/sEpendyseis-AA411_B/sample.xml > "$OUT/sample.xml"
python3 stubs/mis/server.py "$PORT" &
trap 'kill $!' EXIT
mono "$OUT/sEpendyseis-AA411_B.exe"
