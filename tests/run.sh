#!/bin/bash
# Builds the library, its tests and the example, then runs the whole suite under Mono with what
# it needs: event-log files, a Unicode font named arialuni.ttf, and an sshd on 127.0.0.1:22.
set -e
cd "$(dirname "$0")/.."
root=$PWD
dotnet build tests/DralaNo.Tests.csproj -c Release -v q -nologo
dotnet build examples/Example/Example.csproj -c Release -v q -nologo

work=$(mktemp -d)
export MONO_EVENTLOG_TYPE=local:$work/eventlog
mkdir -p ~/.fonts
cp /usr/share/fonts/truetype/dejavu/DejaVuSans.ttf ~/.fonts/arialuni.ttf

# A local sshd with a test user and a password made for this run.
export SFTP_HOST=127.0.0.1 SFTP_USER=dralanosftp SFTP_PASSWORD=$(head -c 12 /dev/urandom | base64 | tr -d '/+=')
id -u $SFTP_USER >/dev/null 2>&1 || useradd -m $SFTP_USER
echo "$SFTP_USER:$SFTP_PASSWORD" | chpasswd
export SFTP_HOME=$(getent passwd $SFTP_USER | cut -d: -f6)
ssh-keygen -q -t ed25519 -N '' -f $work/hostkey
export SFTP_FINGERPRINT="ssh-ed25519 255 $(ssh-keygen -lf $work/hostkey.pub | awk '{print $2}' | sed 's/^SHA256://')"
mkdir -p /run/sshd
cat > $work/sshd_config <<CFG
ListenAddress 127.0.0.1
Port 22
HostKey $work/hostkey
PasswordAuthentication yes
UsePAM yes
PidFile $work/sshd.pid
Subsystem sftp internal-sftp
CFG
/usr/sbin/sshd -f $work/sshd_config
trap 'kill $(cat $work/sshd.pid) 2>/dev/null; rm -rf $work' EXIT

cd tests/bin/Release/net48
set +e
mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe DralaNo.Tests.dll -parallel none -noshadow -xml $work/results.xml
python3 - $work/results.xml <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find('assembly')
passed, failed = int(a.get('passed')), int(a.get('failed')) + int(a.get('errors', 0))
print(f"{passed} passed, {failed} failed")
sys.exit(1 if failed or passed == 0 else 0)
PY
