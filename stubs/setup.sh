#!/usr/bin/env bash
# Stand-in for the shop's Access database and receipt printer: installs what the build, the tests
# and the example need, starts PostgreSQL with an empty database behind the Access driver's ODBC
# name, and CUPS with a cups-pdf printer as the default. Run as root; it can run again.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
. "$here/env.sh"

export DEBIAN_FRONTEND=noninteractive
apt-get update -qq
apt-get install -y -qq mono-complete unixodbc odbc-postgresql postgresql cups printer-driver-cups-pdf xvfb xauth >/dev/null

version=$(ls /etc/postgresql | sort -V | tail -n 1)
pg_ctlcluster "$version" main status >/dev/null || pg_ctlcluster "$version" main start
admin() { runuser -u postgres -- psql -h /var/run/postgresql -U postgres -d postgres -qX -v ON_ERROR_STOP=1 "$@"; }
admin -tc "SELECT 1 FROM pg_roles WHERE rolname = '$PGUSER'" | grep -q 1 || admin -c "CREATE ROLE $PGUSER"
admin -c "ALTER ROLE $PGUSER LOGIN CREATEDB PASSWORD 'YOUR_DB_PASSWORD'"
admin -c "DROP DATABASE IF EXISTS $PGDATABASE WITH (FORCE)"
admin -c "CREATE DATABASE $PGDATABASE OWNER $PGUSER"
odbcinst -i -d -f "$here/odbcinst.ini" >/dev/null

pgrep -x cupsd >/dev/null || cupsd
until lpstat -r | grep -q "is running"; do sleep 1; done
lpadmin -p PDF -v cups-pdf:/ -E -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd
lpadmin -d PDF
