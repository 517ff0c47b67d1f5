#!/usr/bin/env bash
# Builds the solution and runs every test assembly under Mono with the xunit console runner,
# in the runner's own domain: unloading a test domain can hang on Mono's timer thread.
set -euo pipefail
export LANG=en_US.UTF-8
cd "$(dirname "$0")"
dotnet build SyraRix.sln -nologo -v q
packages="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')"
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
passed=0; failed=0; status=0
for dll in tests/*/bin/Debug/net48/*.Tests.dll; do
  out="$(mktemp)"
  home="$(mktemp -d)"   # the device's data folder for the app's tests
  HOME="$home" mono "$runner" "$dll" -noshadow -noappdomain | tee "$out" || status=1
  rm -rf "$home"
  summary="$(grep -Eo 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+' "$out" | tail -1)"
  read -r total errors fails skipped <<<"$(echo "$summary" | grep -Eo '[0-9]+' | tr '\n' ' ')"
  passed=$((passed + total - errors - fails - skipped)); failed=$((failed + errors + fails))
  rm -f "$out"
done
echo "tests: $passed passed, $failed failed"
[ "$failed" -eq 0 ] && exit $status || exit 1
