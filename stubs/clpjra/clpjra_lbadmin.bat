#!/bin/sh
# Stand-in for the load-balancer agent's admin command (clpjra_lbadmin.bat, beside its service clpjrasvc.exe).
# "weight" reports this host's load as a whole percentage: here the CPU busy share over one second
# from /proc/stat.
if [ "$1" != "weight" ]; then
    echo "usage: clpjra_lbadmin.bat weight" >&2
    exit 1
fi
read -r _ u n s i w q sq st _ < /proc/stat
sleep 1
read -r _ u2 n2 s2 i2 w2 q2 sq2 st2 _ < /proc/stat
busy=$(( (u2 + n2 + s2 + q2 + sq2 + st2) - (u + n + s + q + sq + st) ))
total=$(( busy + (i2 + w2) - (i + w) ))
[ "$total" -gt 0 ] || total=1
echo "The percent of the load is \"$(( busy * 100 / total ))\""
