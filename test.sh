#!/usr/bin/env bash
# Builds every part into bin/ and runs all tests under Mono (in Xvfb, as module windows need a display).
set -u
cd "$(dirname "$0")"
dotnet build Jaldefen.Mve.sln || exit 1
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
xvfb-run -a mono "$runner" bin/Jaldefen.Mve.Tests.dll -noshadow -xml bin/test-results.xml
status=$?
# One closing line for whoever reads the end of the run: N passed, N failed.
total=$(grep -o 'total="[0-9]*"' bin/test-results.xml | head -1 | grep -o '[0-9]*')
failed=$(grep -o 'failed="[0-9]*"' bin/test-results.xml | head -1 | grep -o '[0-9]*')
skipped=$(grep -o 'skipped="[0-9]*"' bin/test-results.xml | head -1 | grep -o '[0-9]*')
echo "tests: $((total - failed - skipped)) passed, $failed failed, $skipped skipped"
exit $status
