#!/bin/sh
# Stand-in for the ZX sensor, a device that no machine here has. Prints "left right" range pairs,
# a reading a line, for a left swipe, a right swipe and a hover that leaves to the right, each
# gesture followed by an empty line. Use: sh stubs/zx-sensor.sh | dotnet run --project src
for i in $(seq 0 19); do echo "$((10 + 8 * i)) $((170 - 8 * i))"; done; echo
for i in $(seq 0 19); do echo "$((170 - 8 * i)) $((10 + 8 * i))"; done; echo
for i in $(seq 1 25); do echo "100 100"; done
for left in 80 60 40; do echo "$left 100"; done; echo
