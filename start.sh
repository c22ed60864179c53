#!/usr/bin/env bash
# Dựng và chạy trang tại http://127.0.0.1:8080/ (fastcgi-mono-server4 sau nginx). Ctrl-C dừng cả hai.
set -e
cd "$(dirname "$0")"
dotnet build src/Quanlixe.csproj
# Cơ sở dữ liệu SQLite tạo từ lược đồ khi chưa có
[ -f src/App_Data/quanlixe.db ] || python3 -c "import sqlite3; sqlite3.connect('src/App_Data/quanlixe.db').executescript(open('src/App_Data/quanlixe.sql', encoding='utf-8').read())"
mkdir -p .run/tmp
fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 &
fastcgi=$!
nginx -p "$PWD/.run/" -c "$PWD/nginx.conf" -e error.log &
web=$!
trap 'kill $fastcgi $web 2>/dev/null' INT TERM EXIT
echo "Quanlixe: http://127.0.0.1:8080/"
wait
