#!/usr/bin/env bash
# Builds everything (stand-ins, VNC viewer, Viewer libraries, Viewer) and runs all the tests.
# Prints last "N passed, N failed"; fails when a build or a test fails.
set -uo pipefail
cd "$(dirname "$0")"
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1 MONO_IOMAP=all
fail=0

# Native and managed stand-ins and the VNC viewer
for mk in stubs/*/Makefile; do
  [ -f "$mk" ] && { make -s -C "$(dirname "$mk")" || fail=1; }
done
for proj in stubs/*/*.csproj SelnevelVNCViewer/*.csproj; do
  [ -f "$proj" ] || continue
  dotnet build "$proj" -nologo -v q -clp:ErrorsOnly || fail=1
done

# The Viewer (WPF: built here, not run).
dotnet build Viewer/Viewer.csproj -nologo -v q -clp:ErrorsOnly || fail=1

# Tests
passed=0; failed=0
if python3 tests/check_resource_keys.py; then passed=$((passed + 1)); else failed=$((failed + 1)); fail=1; fi
for proj in tests/*/*.csproj; do
  [ -f "$proj" ] || continue
  # Mono's GDI+ can abort the test host inside fontconfig (a race between threads drawing text): run again then.
  for try in 1 2 3; do
    out=$(xvfb-run -a dotnet test "$proj" -nologo 2>&1); rc=$?
    echo "$out" | grep -q "Test Run Aborted" || break
  done
  echo "$out" | tail -n 30
  p=$(echo "$out" | grep -oE 'Passed: +[0-9]+' | grep -oE '[0-9]+' | paste -sd+ | bc); f=$(echo "$out" | grep -oE 'Failed: +[0-9]+' | grep -oE '[0-9]+' | paste -sd+ | bc)
  passed=$((passed + ${p:-0})); failed=$((failed + ${f:-0}))
  [ $rc -eq 0 ] || { fail=1; [ "${f:-0}" -eq 0 ] && failed=$((failed + 1)); }
done
echo "$passed passed, $failed failed"
exit $fail
