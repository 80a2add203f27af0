#!/usr/bin/env bash
# Installs what the builds, starts and tests need, builds every part and stand-in, then runs the
# tests under Mono inside Xvfb. Usage: ./build.sh [TestProjectName ...] (default: all under tests/).
set -u
cd "$(dirname "$0")"

need=()
for p in mono-complete xvfb xauth gcc socat libmodbus5; do
    dpkg -s "$p" >/dev/null 2>&1 || need+=("$p")
done
if [ ${#need[@]} -gt 0 ]; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" || exit 1
fi

if ! dotnet build Controllers.sln -c Release -nologo -v q; then
    echo "0 passed, 1 failed"
    exit 1
fi

# native SOURCE LIBRARY LINKFLAGS DIR...: builds a native stand-in into each folder that loads it.
native() {
    local src=$1 lib=$2 flags=$3
    shift 3
    for dir in "$@"; do
        mkdir -p "$dir"
        gcc -shared -fPIC -O2 -o "$dir/$lib" "$src" $flags || exit 1
    done
}
native stubs/kernel32/kernel32.c libkernel32.so -ldl \
    ConsistencyChecker/bin/Release/net48 tests/ConsistencyChecker.Tests/bin/Release/net48
native stubs/LSCMSDKSystem/LSCMSDKSystem.c libLSCMSDKSystem.so "" \
    WeldaRel/bin/Release/net48 tests/WeldaRel.Tests/bin/Release/net48
native stubs/ptyioctl/ptyioctl.c libptyioctl.so -ldl stubs/ptyioctl/bin

runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')"
runner="${runner%/}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
export MONO_IOMAP=all

passed=0
failed=0
names=("$@")
[ ${#names[@]} -gt 0 ] || names=($(ls tests/*/*.csproj | xargs -n1 dirname | xargs -n1 basename))
for name in "${names[@]}"; do
    dll="tests/$name/bin/Release/net48/$name.dll"
    if [ ! -f "$dll" ]; then
        echo "$dll was not built"
        failed=$((failed + 1))
        continue
    fi
    # The update tool's serial tests open socat pseudo-terminals, which Mono opens only with stubs/ptyioctl.
    preload=""
    [ "$name" = PelveLio.Tests ] && preload="LD_PRELOAD=$PWD/stubs/ptyioctl/bin/libptyioctl.so"
    out=$(env $preload timeout 1800 xvfb-run -a mono "$runner" "$dll" -parallel none -noshadow 2>&1)
    echo "$out"
    summary=$(echo "$out" | grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' | tail -n 1)
    if [ -z "$summary" ]; then
        failed=$((failed + 1))
        continue
    fi
    set -- $(echo "$summary" | grep -o '[0-9]\+')
    passed=$((passed + $1 - $2 - $3 - $4))
    failed=$((failed + $2 + $3))
done

echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ] && [ "$passed" -gt 0 ]
