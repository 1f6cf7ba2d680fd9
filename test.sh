#!/usr/bin/env bash
# Runs scratch copies of the build folder $b under Mono from another folder $d and checks what
# each run leaves there: with ProgramFiles=pf, the INI pf\… and the log C:\….
cd "$(dirname "$0")" || exit 2
dotnet build src -nologo -v q || exit 1
cc -shared -fPIC -o stubs/libkernel32.so stubs/kernel32.c || exit 1
pass=0 fail=0

scratch() { b=$(mktemp -d) && d=$(mktemp -d) && cp src/bin/Debug/net48/* "$b"; }
run() { (cd "$d" && ProgramFiles=pf LD_PRELOAD="$OLDPWD/stubs/libkernel32.so" mono "$b"/LMIniManager.exe); rc=$?; }
check() {
  if eval "$2"; then pass=$((pass + 1)); else fail=$((fail + 1)); echo "FAILED: $1"; fi
}

scratch && rm "$b"/*.ini && run
check "a missing bundled INI is logged" '[ $rc = 0 ] && ! [ -e "$d"/pf* ] &&
  grep -q "Copy Excption" "$d"/C:* && grep -q "Could not find file" "$d"/C:* && grep -q Ended "$d"/C:*'

scratch && run
check "the bundled INI is copied into place" '[ $rc = 0 ] && cmp -s src/*.ini "$d"/pf* && grep -q "Copy Complete" "$d"/C:*'

# The INI that that run put in place is replaced by one for the edit job.
printf '[OTHER]\nbroadcastsearch = 1\n\n[REMOTE]\nbroadcastsearch = 1\nserver = x\n' > "$d"/pf* && run
check "broadcastsearch is set to 0 in an INI in place" '[ $rc = 0 ] &&
  printf "[OTHER]\nbroadcastsearch = 1\n\n[REMOTE]\nbroadcastsearch=0\nserver = x\n" | cmp -s - "$d"/pf* &&
  grep -q "value to 0" "$d"/C:* && grep -q Ended "$d"/C:* && ! grep -q Copy "$d"/C:*'

echo "$pass passed, $fail failed"
[ "$fail" = 0 ]
