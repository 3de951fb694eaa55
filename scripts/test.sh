#!/usr/bin/env bash
# Builds everything and runs every test (starts the local MariaDB first).
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
# A runtime crash prints its managed stack trace, not the debugger's dump of every thread.
export MONO_DEBUG=no-gdb-backtrace
bash scripts/mariadb.sh
dotnet build PelnoDex.slnx -c Release
# The WinForms tests need a display: Xvfb gives them one. The test assemblies run one after another
# (-m:1): Mono keeps the certificates' key pairs in one per-user folder that several of them write.
# Mono's runtime now and then aborts a test host (a crash, no failing test): when that is the only
# fault, each assembly whose host crashed runs again on its own, up to twice more. A host that hangs
# (no test starts or ends for 10 minutes) is ended the same way and counts as crashed.
hang="--blame-hang-timeout 10m --blame-hang-dump-type none"
log=$(mktemp)
set +e
xvfb-run -a dotnet test PelnoDex.slnx -c Release --no-build -m:1 $hang 2>&1 | tee "$log"
rc=${PIPESTATUS[0]}
set -e
crashed=$(awk '/^Test run for /{d=$4} /Test host process crashed/{n=split(d, p, "/"); sub(/\.dll$/, "", p[n]); print p[n]}' "$log")
if [ "$rc" -ne 0 ] && [ -n "$crashed" ] && ! grep -q "^Failed! " "$log"; then
  rc=0
  for name in $crashed; do
    xvfb-run -a dotnet test "tests/$name/$name.csproj" -c Release --no-build $hang ||
      xvfb-run -a dotnet test "tests/$name/$name.csproj" -c Release --no-build $hang || rc=1
  done
fi
rm -f "$log"
exit "$rc"
