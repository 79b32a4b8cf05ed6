#!/bin/sh
# Stand-in for VPlayer.exe, the media player WebRaptor starts beside its exe (not in the repository):
# plays the video URL with Debian's ffplay, muxing in the separate audio URL when one is given.
if [ -n "$2" ]; then
  exec ffmpeg -loglevel error -i "$1" -i "$2" -map 0:v -map 1:a -c copy -f matroska - | ffplay -autoexit -loglevel error -
fi
exec ffplay -autoexit -loglevel error "$1"
