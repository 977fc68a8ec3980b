#!/bin/sh
# Stand-in for the docking station device: puts the fake dock (root directory $1) into its
# first state - the dock's own files and one docked camera in port 0. Run by run.sh and by the
# tests (DOCK_STANDIN_RESET) to start from a known dock.
set -e
R=$1
[ -n "$R" ] && [ -d "$R" ]
rm -rf "$R/home" "$R/etc" "$R/sys" "$R/var/dock" "$R/tmp/DPBFW" "$R/mnt"
mkdir -p "$R/home/admin" "$R/etc/config" "$R/etc/init.d" "$R/sys/class/net/eth0" "$R/tmp/DPBFW" "$R/var/dock/cams"

printf 'v1.12.0' > "$R/home/fw"
printf 'dock-server,8080,admin,127.0.0.1\n' > "$R/home/config_table.txt"
printf '#!/bin/sh\n/home/controlcenter --server "$(cut -d, -f4 /home/config_table.txt)" &\n' > "$R/home/start.sh"
printf 'Password=dockadmin\nLanguage=en\n' > "$R/home/docking_setting.txt"
printf 'DockingSyncTimeWithNTP=1\nTimeZone=14\nNTPServer=pool.ntp.org\nNTPServer=time.nist.gov\n' > "$R/home/date_time_setting.txt"
printf '02:00:00:00:d6:01\n' > "$R/sys/class/net/eth0/address"
printf "config system\n\toption hostname DPD6N-Test\n\toption timezone +00:00\n\toption zonename UTC\n\toption log_size 64\n" > "$R/etc/config/system"
# getIPConfig reads lines 10-13 (proto, ipaddr, netmask, gateway) of this file.
cat > "$R/etc/config/network" <<'NET'
config interface 'loopback'
	option ifname 'lo'
	option proto 'static'
	option ipaddr '127.0.0.1'
	option netmask '255.0.0.0'

config interface 'lan'
	option ifname 'eth0'
	option type 'bridge'
	option proto 'static'
	option ipaddr '127.0.0.1'
	option netmask '255.0.0.0'
	option gateway '127.0.0.1'
NET
printf '#!/bin/sh\n# stand-in: the dock'"'"'s system service; restarting it changes nothing here\nexit 0\n' > "$R/etc/init.d/system"
chmod 755 "$R/etc/init.d/system" "$R/home/start.sh"
ln -s /bin/commandSender "$R/home/commandSender"
: > "$R/var/dock/reboots"
: > "$R/var/dock/clock"

# One camera: state is one small file per item in var/dock/cams/<uuid>/.
C="$R/var/dock/cams/5C0A6D10F0E1B2A3"
mkdir -p "$C"
printf '0'        > "$C/slot"      # dock port index 0..5
printf '3-1.4:1'  > "$C/port"      # USB port name reported for that index
printf 'sda'      > "$C/sd"
printf 'sg1'      > "$C/sg"
printf 'DPB60A'   > "$C/model"
printf 'DPB60'    > "$C/type"
printf '1.3.05'   > "$C/fw"
printf '80'       > "$C/battery"
printf 'Cam-01'   > "$C/label0"    # label after a factory reset
printf 'Cam-01'   > "$C/s_8"       # settings: s_<command number>
printf '0'        > "$C/unlocked"  # storage unlocked by password in this session
printf '1'        > "$C/mounted"
mkdir -p "$R/mnt/sda1/DCIM"
printf 'video' > "$R/mnt/sda1/DCIM/V0001.MP4"
/bin/sh "$R/opt/dock/mkinfo" "$R"
