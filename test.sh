#!/usr/bin/env bash
# Builds the solution, then runs every test with xunit's console runner under Mono and Xvfb.
# Ends with the line "N passed, N failed"; exits non-zero when a test fails or the build breaks.
set -uo pipefail
cd "$(dirname "$0")"
dotnet build Scientific.sln -nologo -v q -clp:ErrorsOnly || exit 1
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
results=$(mktemp)
xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net452/xunit.console.exe" \
    tests/bin/Debug/net48/Tests.dll -noshadow -xml "$results"
python3 - "$results" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find('assembly')
passed, failed = int(a.get('passed')), int(a.get('failed')) + int(a.get('errors', 0))
print(f'{passed} passed, {failed} failed')
sys.exit(1 if failed or passed == 0 else 0)
PY
