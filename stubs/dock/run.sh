#!/bin/bash
# Stand-in for the docking station device (not the real dock, and no code of it): runs
#   bash stubs/dock/run.sh CMD...
# inside a private mount+network namespace in which Debian's openssh-server listens on
# 127.0.0.1:22 and chroots every session into a small fake dock (dash as /bin/sh, the dock's
# state files, and the scripts in stubs/dock/root). Root's password is set to the library's
# placeholder literal only inside the namespace (a bind-mounted copy of /etc/shadow).
# CMD sees DOCK_STANDIN_ROOT (the fake dock's root directory) and DOCK_STANDIN_RESET (a script
# that puts the fake dock back into its first state). Exits with CMD's exit code.
set -e
HERE="$(cd "$(dirname "$0")" && pwd)"
if [ -z "$DOCK_STANDIN_INSIDE" ]; then
    exec unshare -m -n env DOCK_STANDIN_INSIDE=1 bash "$HERE/run.sh" "$@"
fi

PASSWORD='<dock-root-password>'   # the literal in DriveProBody/src/AlraTia/AlraTia.cs

ip link set lo up
# A private /run: sshd's privilege-separation dir and our files; nothing of it reaches the host.
mount -t tmpfs -o mode=755 tmpfs /run
mkdir -p /run/sshd
BASE=/run/dock-standin
R=$BASE/root
mkdir -p $R

# The fake dock's file system: its own /bin (dash and a few tools; no date/reboot/hwclock from
# the host), the host's libraries read-only, and the dock's files and scripts.
mkdir -p $R/bin $R/sbin $R/usr/lib $R/dev $R/root $R/tmp $R/opt/dock
mount --bind /usr/lib $R/usr/lib && mount -o remount,bind,ro $R/usr/lib
ln -s usr/lib $R/lib
if [ -d /usr/lib64 ]; then mkdir -p $R/usr/lib64; mount --bind /usr/lib64 $R/usr/lib64; mount -o remount,bind,ro $R/usr/lib64; ln -s usr/lib64 $R/lib64; fi
touch $R/dev/null && mount --bind /dev/null $R/dev/null
cp /usr/bin/dash $R/bin/sh
for t in cat grep sed awk ls cp mv rm mkdir cut head tr wc dir sleep; do cp "$(readlink -f "$(command -v $t)")" $R/bin/$t; done
cp /usr/bin/date $R/opt/dock/gnudate          # only used by the fake `date` to print its own clock
for s in commandSender lsscsi findmnt date hwclock reboot mount umount lsblk; do
    cp "$HERE/root/bin/$s" $R/bin/$s
done
cp "$HERE/root/bin/sysupgrade" $R/sbin/sysupgrade
cp "$HERE/root/bin/mkinfo" $R/opt/dock/mkinfo
chmod 755 $R/bin/* $R/sbin/* $R/opt/dock/*
chmod 1777 $R/tmp

# State files (also rewritten by DOCK_STANDIN_RESET).
cp "$HERE/seed.sh" $BASE/seed.sh
printf '#!/bin/sh\nexec /bin/sh %s/seed.sh %s\n' "$BASE" "$R" > $BASE/reset
chmod 755 $BASE/reset
sh $BASE/seed.sh $R

# Root login with the placeholder password, shell /bin/sh (dash inside the chroot).
cp /etc/shadow $BASE/shadow
HASH="$(openssl passwd -6 "$PASSWORD")"
awk -v h="$HASH" 'BEGIN{FS=OFS=":"} $1=="root"{$2=h} {print}' /etc/shadow > $BASE/shadow
chmod 600 $BASE/shadow
mount --bind $BASE/shadow /etc/shadow
awk 'BEGIN{FS=OFS=":"} $1=="root"{$7="/bin/sh"; $6="/root"} {print}' /etc/passwd > $BASE/passwd
mount --bind $BASE/passwd /etc/passwd

ssh-keygen -q -t ed25519 -N '' -f $BASE/hostkey
cat > $BASE/sshd_config <<CFG
Port 22
ListenAddress 127.0.0.1
HostKey $BASE/hostkey
PidFile $BASE/sshd.pid
PermitRootLogin yes
PasswordAuthentication yes
KbdInteractiveAuthentication no
PubkeyAuthentication no
UsePAM no
UseDNS no
StrictModes no
PrintMotd no
PrintLastLog no
ChrootDirectory $R
MaxSessions 200
MaxStartups 200
LoginGraceTime 20
LogLevel ERROR
CFG
# No -e: sshd's log lines would reach every command's stderr, which the library counts as failure.
/usr/sbin/sshd -D -f $BASE/sshd_config -E $BASE/sshd.log &
SSHD_PID=$!
for i in $(seq 1 50); do
    (echo > /dev/tcp/127.0.0.1/22) 2>/dev/null && break
    sleep 0.1
done

export DOCK_STANDIN_ROOT=$R DOCK_STANDIN_RESET=$BASE/reset
set +e
"$@"
rc=$?
kill $SSHD_PID 2>/dev/null
wait $SSHD_PID 2>/dev/null
exit $rc
