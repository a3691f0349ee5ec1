#!/usr/bin/env bash
# Builds everything and runs all tests (the README's test command).
set -eu
cd "$(dirname "$0")"
dotnet build Security.sln -nologo -v q
export MONO_IOMAP=all
xvfb-run -a mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe tests/Security.Tests/bin/Debug/net48/Security.Tests.dll
