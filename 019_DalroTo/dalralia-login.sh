#!/bin/sh
# The login tool as the module's remote mode runs it (setting EzpLoginToolPath): the built login tool
# (007) under Mono, from its own folder, where its config names the sign-in service and the browser.
cd "$(dirname "$0")/../../../../007_dalralialoginwin/bin/Debug/net48" && exec mono dalralia.login.win.exe "$@"
