#!/usr/bin/env bash
# Installs what is missing, starts MariaDB (standing in for SQL Server, which is not available on Linux),
# loads the database, builds everything and runs the tests under Mono. Exit code: the tests'.
set -euo pipefail
cd "$(dirname "$0")"

need=()
command -v mono >/dev/null || need+=(mono-devel)
command -v mariadbd >/dev/null || need+=(mariadb-server)
command -v xvfb-run >/dev/null || need+=(xvfb xauth)
if [ ${#need[@]} -gt 0 ]; then
    export DEBIAN_FRONTEND=noninteractive
    apt-get update -qq && apt-get install -y -qq "${need[@]}" >/dev/null
fi

DATA=${NORROTIX_DB_DIR:-/tmp/norrotix-mariadb}
SQL=(mariadb --socket="$DATA/sock" -uroot)
if ! mariadb-admin --socket="$DATA/sock" -uroot ping >/dev/null 2>&1; then
    if [ ! -d "$DATA/mysql" ]; then
        mkdir -p "$DATA"
        mariadb-install-db --datadir="$DATA" --user=root --auth-root-authentication-method=normal >/dev/null
    fi
    mariadbd --datadir="$DATA" --socket="$DATA/sock" --port=3306 --bind-address=127.0.0.1 \
        --lower-case-table-names=1 --user=root --log-error="$DATA/error.log" &
    for _ in $(seq 60); do
        mariadb-admin --socket="$DATA/sock" -uroot ping >/dev/null 2>&1 && break
        sleep 1
    done
fi
"${SQL[@]}" -e "CREATE USER IF NOT EXISTS 'norrotix'@'127.0.0.1' IDENTIFIED BY 'norrotix';
                GRANT ALL ON *.* TO 'norrotix'@'127.0.0.1'; SET GLOBAL log_bin_trust_function_creators = 1;"
"${SQL[@]}" < db/schema.sql
"${SQL[@]}" < stubs/sqlserver.sql
export NORROTIX_CONNECTION=${NORROTIX_CONNECTION:-"Server=127.0.0.1;Database=dbo;User ID=norrotix;Password=norrotix"}

dotnet build tests/Tests.csproj -c Release -nologo -v q
dotnet build example/Example.csproj -c Release -nologo -v q
RUNNER=$(find "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net452 -name xunit.console.exe | head -1)
xvfb-run -a mono "$RUNNER" tests/bin/Release/net48/Tests.dll -parallel none
