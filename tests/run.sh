#!/bin/bash
# Builds the tests and runs each test class in its own Mono process under Xvfb (Mono's WinForms is steadiest with
# one program's windows per process), then prints one summary line for all of them.
cd "$(dirname "$0")/.."
dotnet build tests/SybeTec.Tests.csproj || exit 1
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
total=0; failed=0; skipped=0
for class in $(grep -ho 'public \(partial \)\?class [A-Za-z]*Tests' tests/*.cs | awk '{print $NF}' | sort -u); do
    home=$(mktemp -d)   # a fresh HOME, so nothing an earlier run left there (~/.mono/mwf_config's last folder...) decides a test
    out=$(HOME="$home" timeout 900 xvfb-run -a mono "$runner" tests/bin/Debug/net48/SybeTec.Tests.dll -class "SybeTec.Tests.$class" 2>&1)
    rm -rf "$home"
    echo "$out" | grep -v '^=== TEST EXECUTION SUMMARY'
    summary=$(echo "$out" | grep -E 'Total: [0-9]+' | tail -1)
    if [ -z "$summary" ]; then
        echo "   $class: no result (crashed or timed out)"
        failed=$((failed + 1)); continue
    fi
    n() { echo "$summary" | grep -oE "$1: [0-9]+" | grep -oE '[0-9]+' || echo 0; }
    total=$((total + $(n Total))); failed=$((failed + $(n Failed) + $(n Errors))); skipped=$((skipped + $(n Skipped)))
done
echo "=== TEST EXECUTION SUMMARY ==="
echo "   SybeTec.Tests  Total: $total, Errors: 0, Failed: $failed, Skipped: $skipped"
[ "$failed" -eq 0 ]
