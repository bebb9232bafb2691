#!/usr/bin/env bash
# 替身：两台主机的私有局域网，不是真的网络。
#     stubs/lan.sh 命令 [参数...]
# 在私有网络命名空间里建一个局域网：电脑一侧 pc0 10.77.0.1/24，设备一侧 dev0 10.77.0.2/24（veth 相连），
# 在设备一侧启动板卡替身 BoardStub.exe（TCP 2000，UDP 1500），在电脑一侧运行给定的命令，
# 环境变量 PC_IP、BOARD_IP、BOARD_PORT、BOARD_MAC 告诉命令地址。命令结束后停掉替身，以命令的退出码退出。
# 广播只在这两个命名空间里传，不会到机器的真实网络。需要 root（unshare、nsenter、ip）。
set -u
here=$(cd "$(dirname "$0")" && pwd)
if [ "${LAN_PC_SIDE:-}" != 1 ]; then
    exec unshare -nm --propagation private env LAN_PC_SIDE=1 "$0" "$@"
fi

export PC_IP=10.77.0.1 BOARD_IP=10.77.0.2 BOARD_PORT=2000
mount -t sysfs sysfs /sys   # Mono 从 /sys/class/net 读网卡状态
ip link set lo up
unshare -n sleep infinity &
device=$!
stub=
cleanup() {
    [ -n "$stub" ] && kill "$stub" 2>/dev/null
    kill "$device" 2>/dev/null
}
trap cleanup EXIT
sleep 0.2

ip link add pc0 type veth peer name dev0 netns "$device"
ip addr add "$PC_IP/24" dev pc0
ip link set pc0 up
nsenter -t "$device" -n sh -c "ip link set lo up && ip addr add $BOARD_IP/24 dev dev0 && ip link set dev0 up"
export BOARD_MAC=$(nsenter -t "$device" -n ip -o link show dev0 | sed -n 's/.*link\/ether \([0-9a-f:]*\).*/\1/p')

nsenter -t "$device" -n mono "$here/BoardStub/bin/Debug/net48/BoardStub.exe" "$BOARD_IP" "$BOARD_PORT" "$BOARD_MAC" &
stub=$!
for i in $(seq 50); do
    (exec 3<>"/dev/tcp/$BOARD_IP/$BOARD_PORT") 2>/dev/null && break
    sleep 0.2
done

"$@"
