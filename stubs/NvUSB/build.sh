#!/bin/bash
# Builds the USB-camera stand-ins for the Mono test run and puts them next to DriveProBody.dll
# in the test output directory(ies) given as arguments (default: every tests/**/bin/** directory
# that holds DriveProBody.Tests.dll or DockingApp.Tests.dll, else tests/DriveProBody.Tests/bin/Debug/net48):
#   libNvUSB_x64.so         the camera + vendor USB DLL stand-in (nvusb_standin.c, gcc)
#   System.Management.dll   WMI stand-in with the framework identity (no PnP devices)
#   NAudio.dll              NAudio 1.10 stand-in (no wave-in / Core Audio devices); the real one
#                           throws DllNotFoundException (winmm) out of every camera scan under Mono.
#                           The program's own NAudio uses (WebCamTool, VoiceRecorder) are not in it:
#                           no test reaches them (WPF pages).
# Run it after `dotnet build` (which copies the real NAudio.dll) and before `dotnet test --no-build`.
# The product build is untouched: only the given test output directories get these files.
set -e
here="$(cd "$(dirname "$0")" && pwd)"
root="$(cd "$here/../.." && pwd)"

outs=("$@")
if [ ${#outs[@]} -eq 0 ]; then
  while IFS= read -r d; do outs+=("$d"); done < <(find "$root/tests" -path '*/bin/*' \( -name DriveProBody.Tests.dll -o -name DockingApp.Tests.dll \) -printf '%h\n' 2>/dev/null | sort -u)
  [ ${#outs[@]} -eq 0 ] && outs=("$root/tests/DriveProBody.Tests/bin/Debug/net48")
fi

work="$(mktemp -d)"
trap 'rm -rf "$work"' EXIT

# 1. the camera stand-in (native)
gcc -shared -fPIC -O2 -Wall -o "$work/libNvUSB_x64.so" "$here/nvusb_standin.c"

# 2. Windows host stand-ins (managed, compiled with Mono's mcs)
pkgs="${NUGET_PACKAGES:-$HOME/.nuget/packages}"
ref="$(find "$pkgs/microsoft.netframework.referenceassemblies.net48" -name System.Management.dll -path '*v4.8*' 2>/dev/null | head -1)"
if [ -z "$ref" ]; then
  echo "build.sh: reference System.Management.dll not found under $pkgs (run dotnet restore/build first)" >&2
  exit 1
fi
sn -q -e "$ref" "$work/framework.pub" >/dev/null
mcs -nologo -target:library -delaysign+ -keyfile:"$work/framework.pub" -r:System.dll \
    -out:"$work/System.Management.dll" "$root/stubs/WindowsHost/System.Management/System.Management.cs"
mcs -nologo -target:library -r:System.dll -r:System.Core.dll \
    -out:"$work/NAudio.dll" "$root/stubs/WindowsHost/NAudio/NAudio.cs"

for out in "${outs[@]}"; do
  mkdir -p "$out"
  cp "$work/libNvUSB_x64.so" "$work/System.Management.dll" "$work/NAudio.dll" "$out/"
  echo "build.sh: USB camera + Windows host stand-ins -> $out"
done
