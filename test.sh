#!/usr/bin/env bash
# Builds the program and runs the tests (under Xvfb when there is no display).
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all
if [ -z "$DISPLAY" ]; then
  exec xvfb-run -a dotnet test tests/VaultIntegrationProcessor.Tests/VaultIntegrationProcessor.Tests.csproj "$@"
else
  exec dotnet test tests/VaultIntegrationProcessor.Tests/VaultIntegrationProcessor.Tests.csproj "$@"
fi
