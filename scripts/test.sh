#!/usr/bin/env bash
# Builds everything and runs every test (starts the local MariaDB first).
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
bash scripts/mariadb.sh
dotnet build PelnoDex.slnx -c Release
# The WinForms tests need a display: Xvfb gives them one. The test assemblies run one after another
# (-m:1): Mono keeps the certificates' key pairs in one per-user folder that several of them write.
xvfb-run -a dotnet test PelnoDex.slnx -c Release --no-build -m:1
