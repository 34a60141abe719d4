#!/usr/bin/env bash
# Builds everything (the view, the stand-ins, the example and the tests) and runs all tests under Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build JoggingView.slnx -nologo -v q
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
xvfb-run -a mono "$runner" tests/bin/Debug/net48/TpsViewJogging.Tests.dll -noshadow -parallel none
